/// <summary>
/// Enumerations shared by the game scripts; their integer values matter where code casts them, as
/// Player does with AnimationStatus to pick a sprite.
/// </summary>
public enum GameMode { MainMenu, Playing, Paused, GameOver, Tutorial }

public enum AnimationStatus { Idle, Hit, Die }

public enum ItemType { Bomb, Item, Gold, Life }

public enum PetEffect { Bomb, Freeze, Frenzy, Shield }

public enum PetGrade { Normal, Rare, Epic }

// semitones from C1
public enum MelodicKeyTable { C1, Cs1, D1, Ds1, E1, F1, Fs1, G1, Gs1, A1, As1, B1, C2 }
