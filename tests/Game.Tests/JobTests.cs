using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the levels as examples/Play builds them; a world unit is 80 pixels, the screen centre (240, 400).
public class JobTests
{
	public JobTests()
	{
		foreach(GameObject g in Object.FindObjectsOfType(typeof(GameObject))) Object.Destroy(g);
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Host.button = Host.quit = false;
		Play.Register();
	}

	static void Load(int level)
	{
		Application.LoadLevel(level);
		Host.Frame();
	}

	static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	static GameObject Named(string name) { return All<GameObject>().FirstOrDefault(g => g.name == name); }
	static string Text(string name) { return Named(name).GetComponent<FontUI>().text; }
	static GameObject Take(string name, float x, float y) { return ResourcePool.Instance.GetFromFreeList(name, new Vector3(x, y, 0)); }

	static void Point(float x, float y, bool down)
	{
		Host.pointer = new Vector3(x, y, 0);
		Host.button = down;
		Host.Frame();
	}

	static void StartGame()
	{
		Load(1);
		Host.Frames(2.6f);
		Assert.True(GameManager.Instance.isGameStarted);
	}

	[Fact]
	public void StartScreenShowsSavedCoinsAndBestScore()
	{
		Load(0);
		Assert.Equal("0", Text("Coins"));
		Assert.Equal("0", Text("Best Score"));
		DataManager.SaveScoreToFile(Path.Combine(Application.persistentDataPath, "ScoreData.txt"), new ScoreData(25, 300));
		Load(0);
		Assert.Equal("25", Text("Coins"));
		Assert.Equal("300", Text("Best Score"));
	}

	[Fact]
	public void StartButtonLoadsGameOnlyWhenReleasedOverIt()
	{
		Load(0);
		Renderer button = Named("Start Button").renderer;
		Point(240, 160, false);
		Host.Frames(0.5f);
		Assert.True(button.material.color.b < 0.1f);
		Point(240, 160, true);
		Host.Frames(0.3f);
		Assert.Equal(Color.gray, button.material.color);
		Assert.Equal(0.8f, button.transform.localScale.x, 4);
		Point(400, 700, true);
		Point(400, 700, false);
		Host.Frames(1);
		Assert.Null(Named("GameManager"));
		Point(240, 160, true);
		Point(240, 160, false);
		Assert.Null(Named("GameManager"));
		Host.Frames(0.3f);
		Assert.Equal(1, button.transform.localScale.x);
		Assert.NotNull(Named("GameManager"));
	}

	[Fact]
	public void EscapeLeavesTheGameThenQuits()
	{
		Load(1);
		Host.key = KeyCode.Escape;
		Host.Frames(0.1f);
		Assert.NotNull(Named("StartScene"));
		Assert.False(Host.quit);
		Host.key = KeyCode.Escape;
		Host.Frame();
		Assert.True(Host.quit);
	}

	[Fact]
	public void MusicPlaysClipsInTurnAcrossLevelsWithOnePlayer()
	{
		Load(0);
		AudioSource music = All<BGMPlayer>()[0].audio;
		Host.Frames(0.6f);
		Assert.True(music.isPlaying);
		Assert.Equal("Battle Theme", music.clip.name);
		Host.Frames(4.5f);
		Assert.Equal("Title Theme", music.clip.name);
		Load(1);
		Load(0);
		Assert.Single(All<BGMPlayer>());
		Assert.Same(music, All<BGMPlayer>()[0].audio);
		Host.Frames(3);
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void BackgroundsScroll()
	{
		Load(1);
		Host.Frames(0.5f);
		Assert.True(Named("Background").renderer.material.mainTextureOffset.y > 0);
		Load(0);
		UVScroller scroller = All<UVScroller>()[0];
		Host.Frames(0.6f);
		Assert.Equal(UVScroller.ScrollDirection.Up, scroller.direction);
		Host.Frames(3);
		Assert.Equal(UVScroller.ScrollDirection.Left, scroller.direction);
		Assert.True(scroller.renderer.material.mainTextureOffset.x < 0);
	}

	[Fact]
	public void TitleFadesThenTouchTextBlinks()
	{
		Load(0);
		Material title = Named("Title").renderer.material;
		Host.Frames(2);
		Assert.True(title.color.a > 0);
		Assert.Null(Named("Touch"));
		Host.Frames(1.1f);
		Assert.True(title.color.a <= 0);
		Assert.NotNull(Named("Touch"));
		Host.Frames(0.5f);
		Assert.Null(Named("Touch"));
	}

	[Fact]
	public void GameStartSpawnsEnemiesAtTheirInterval()
	{
		Load(1);
		GameManager.Instance.spawnXRange = new Vector2(2.5f, 2.5f);
		Host.Frames(2);
		Assert.False(GameManager.Instance.isGameStarted);
		Host.Frames(2.2f);
		Assert.Single(All<EnemyMove>());
		Assert.Equal(2.5f, All<EnemyMove>()[0].transform.position.x);
		Assert.True(All<EnemyMove>()[0].transform.position.y > 5);
		Host.Frames(1.5f);
		Assert.Equal(2, All<EnemyMove>().Length);
	}

	[Fact]
	public void ShipIsDraggedOnlyOnceTheGameHasStarted()
	{
		Load(1);
		Transform ship = Named("Player").transform;
		Point(240, 120, true);
		Point(320, 120, true);
		Point(320, 120, false);
		Assert.Equal(0, ship.position.x);
		StartGame();
		ship = Named("Player").transform;
		Point(240, 120, true);
		Point(320, 120, true);
		Assert.Equal(1, ship.position.x, 4);
	}

	[Fact]
	public void ShipShootsPooledBulletsThatGoBackPastTheirHeight()
	{
		StartGame();
		Host.Frames(0.5f);
		BulletMove bullet = All<BulletMove>().Single();
		Assert.Same(Named("ResourcePool").transform, bullet.transform.parent);
		float y = bullet.transform.position.y;
		Host.Frame();
		Assert.Equal(y + 0.2f, bullet.transform.position.y, 4);
		Host.Frames(1);
		Assert.False(bullet.gameObject.activeSelf);
	}

	[Fact]
	public void EnemiesFallAndShootDownwards()
	{
		Load(1);
		GameObject enemy = Take("Enemy", 2.5f, 2);
		Host.Frames(0.6f);
		Assert.True(enemy.transform.position.y < 2);
		BulletMove bullet = All<BulletMove>().Single();
		float y = bullet.transform.position.y;
		Host.Frame();
		Assert.True(bullet.transform.position.y < y);
		Host.Frames(4);
		Assert.False(enemy.activeSelf);
		Assert.False(bullet.gameObject.activeSelf);
	}

	[Fact]
	public void BulletHitsScoreBlinkAndKillTheEnemyWhichDropsACoin()
	{
		Load(1);
		EnemyMove enemy = Take("Enemy", 2, 2).GetComponent<EnemyMove>();
		enemy.coinLuck = 100;
		Host.Frame();
		Take("PlayerBullet", 2, 1);
		Host.Frames(0.05f);
		int score = int.Parse(Text("Score"));
		Assert.InRange(score, 10, 19);
		Assert.Equal(2 / 3f, enemy.energySlider.bar.localScale.x, 4);
		Assert.Equal(Color.red, enemy.GetComponent<SpriteRenderer>().color);
		Host.Frames(0.25f);
		Assert.Equal(Color.white, enemy.GetComponent<SpriteRenderer>().color);
		for(int i = 0; i < 2; i++)
		{
			Take("PlayerBullet", 2, enemy.transform.position.y - 1);
			Host.Frames(0.1f);
		}
		Assert.False(enemy.gameObject.activeSelf);
		Assert.InRange(int.Parse(Text("Score")), score + 20, score + 38);
		HitEffectLife effect = All<HitEffectLife>().Single();
		Transform coin = All<ItemMove>().Single().transform;
		Assert.Equal("Coin", coin.tag);
		float y = coin.position.y;
		Host.Frames(0.6f);
		Assert.True(coin.position.y < y);
		Assert.False(effect.gameObject.activeSelf);
		for(int i = 0; i < 4; i++) Take("Enemy", -2, 6);
		Assert.Same(enemy.gameObject, Take("Enemy", 2, 6));
		Assert.Equal(Color.white, enemy.GetComponent<SpriteRenderer>().color);
	}

	[Fact]
	public void HeartsGiveBackEnergyOrPointsAndCoinsAddUp()
	{
		Load(1);
		Host.Frame();
		Take("Heart", 0, -3.5f);
		Host.Frames(0.1f);
		Assert.Equal("100", Text("Score"));
		Take("Coin", 0, -3.5f);
		Host.Frames(0.1f);
		Assert.InRange(int.Parse(Text("Coin Count")), 10, 29);
		Take("EnemyBullet", 0, -3.5f);
		Host.Frames(0.1f);
		Assert.Null(Named("Energy 3"));
		Take("Heart", 0, -3.5f);
		Host.Frames(0.1f);
		Assert.NotNull(Named("Energy 3"));
		Assert.Equal("100", Text("Score"));
		Assert.Empty(All<ItemMove>());
	}

	[Fact]
	public void HitsCostEnergyWithImmunityUntilGameOver()
	{
		Load(1);
		Host.Frame();
		ScoreManager.Instance.SetScore(50);
		Take("EnemyBullet", 0, -3.5f);
		Host.Frames(0.05f);
		Assert.Null(Named("Energy 3"));
		Assert.Equal(Color.red, Named("Player").GetComponent<SpriteRenderer>().color);
		Take("Enemy", 0, -3.5f);
		Host.Frames(1);
		Assert.NotNull(Named("Energy 2"));
		Host.Frames(1.5f);
		Take("EnemyBullet", 0, -3.5f);
		Host.Frames(0.05f);
		Assert.Null(Named("Energy 2"));
		Assert.Null(Named("Game Over"));
		Host.Frames(2.1f);
		Take("EnemyBullet", 0, -3.5f);
		Host.Frames(0.05f);
		Assert.Null(Named("Energy 1"));
		Assert.Null(Named("Player"));
		Assert.True(GameManager.Instance.isGameOver);
		Assert.NotNull(Named("Game Over"));
		Assert.Equal(Text("Score"), Text("Best Score"));
		Assert.NotNull(Named("DeathEffect"));
		Host.Frames(0.6f);
		Assert.Null(Named("DeathEffect"));
	}

	[Fact]
	public void TapAfterGameOverSavesBestScoreAndCoins()
	{
		string file = Path.Combine(Application.persistentDataPath, "ScoreData.txt");
		DataManager.SaveScoreToFile(file, new ScoreData(5, 100));
		foreach(int score in new int[] { 150, 120 })
		{
			Load(1);
			ScoreManager.Instance.SetScore(score);
			ScoreManager.Instance.SetCoinCount(12);
			GameManager.Instance.GameOver();
			Assert.Equal(score == 150, Named("Best Score") != null);
			Point(240, 400, true);
			Point(240, 400, false);
		}
		Assert.Equal("29", Text("Coins"));
		Assert.Equal("150", Text("Best Score"));
		Assert.Equal("coinCount:29\nbestScore:150", File.ReadAllText(file));
	}

	[Fact]
	public void PoolGrowsAndKeepsHandingOutByName()
	{
		Load(1);
		Host.Frame();
		GameObject[] taken = Enumerable.Range(0, 5).Select(i => Take("HitEffect", 0, 0)).ToArray();
		Assert.Equal(5, taken.Distinct().Count());
		foreach(GameObject g in taken)
		{
			Assert.NotNull(g.GetComponent<HitEffectLife>());
			ResourcePool.Instance.SetToFreeList("HitEffect", g);
			Assert.False(g.activeSelf);
		}
		GameObject again = Take("HitEffect", 1, 2);
		Assert.True(again.activeSelf);
		Assert.Equal(new Vector3(1, 2, 0), again.transform.position);
		Assert.Null(Take("Nothing", 0, 0));
	}

	[Fact]
	public void PrototypeShipShootsAndEnemiesComeBackToTheTop()
	{
		Load(2);
		Transform ship = Named("Player").transform, high = Named("Enemy 1").transform, low = Named("Enemy 0").transform;
		Point(240, 120, true);
		Point(260, 120, true);
		Assert.Equal(0.25f, ship.position.x, 4);
		bool hit = false, back = false;
		for(int i = 0; i < 150; i++)
		{
			float y = high.position.y;
			back |= low.position.y > 9;
			Host.Frame();
			hit |= high.position.y > y + 1;
			Assert.All(All<MoveBullet>(), b => Assert.True(b.transform.position.y <= 6.2f));
		}
		Assert.True(hit && back);
		Assert.InRange(All<MoveBullet>().Length, 1, 3);
	}
}
