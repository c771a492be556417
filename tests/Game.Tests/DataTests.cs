using System.IO;
using Xunit;

public class DataTests
{
	[Fact]
	public void SavedScoreDataReadsBack()
	{
		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		DataManager.SaveScoreToFile(path, new ScoreData(42, 1300));
		ScoreData data = DataManager.ReadScoreFromFile(path);
		Assert.Equal(42, data.coinCount);
		Assert.Equal(1300, data.bestScore);
	}
}
