public class RankingData
{
	public string Name;
	public int Score;
	public bool Player;
}
