// The host's part, as Unity plays the game: builds the levels as the scenes would, reads typed input and runs frames.
using UnityEngine;

public static class Play
{
	public static void Main(string[] args)
	{
		Register();
		Application.LoadLevel(args.Length > 0 ? int.Parse(args[0]) : 0);
		Host.Frame();
		string line;
		while(false == Host.quit && (line = System.Console.ReadLine()) != null)
		{
			string[] word = line.Split(' ');
			switch(word[0])
			{
			case "mouse":
				Host.pointer = new Vector3(float.Parse(word[1]), float.Parse(word[2]), 0);
				break;
			case "down":
			case "up":
				Host.button = word[0] == "down";
				break;
			case "escape":
				Host.key = KeyCode.Escape;
				break;
			case "wait":
				Host.Frames(float.Parse(word[1]));
				continue;
			case "show":
				foreach(GameObject g in Object.FindObjectsOfType(typeof(GameObject)))
				{
					FontUI font = g.GetComponent<FontUI>();
					System.Console.WriteLine(g.name + " " + g.transform.position + (font != null ? " " + font.text : ""));
				}
				continue;
			default:
				continue;
			}
			Host.Frame();
		}
	}

	public static void Register()
	{
		Host.levels = new System.Action[] { StartScreen, Game, Prototype };
	}

	static GameObject Make(string name, float x, float y, GameObject parent = null)
	{
		GameObject g = new GameObject(name);
		g.transform.position = new Vector3(x, y, 0);
		g.transform.parent = parent == null ? null : parent.transform;
		return g;
	}

	// A sprite with a collider of its size: art is a blank placeholder
	static GameObject Sprite(string name, float x, float y, string tag, float width, float height)
	{
		GameObject g = Make(name, x, y);
		g.tag = tag;
		g.AddComponent<SpriteRenderer>();
		g.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		return g;
	}

	static GameObject Prefab(GameObject g)
	{
		Host.Prefab(g);
		return g;
	}

	static FontUI Font(string name, float x, float y, string text, bool shown)
	{
		FontUI font = Make(name, x, y).AddComponent<FontUI>();
		font.text = text;
		font.gameObject.SetActive(shown);
		return font;
	}

	static AudioClip Clip(string name, float length)
	{
		return new AudioClip { name = name, length = length };
	}

	static void MainCamera()
	{
		GameObject camera = Make("Main Camera", 0, 0);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 5;
	}

	static Fade FadeTo(string name, MonoBehaviour target, string functionName)
	{
		GameObject g = Make(name, 0, 1);
		g.AddComponent<SpriteRenderer>();
		Fade fade = g.AddComponent<Fade>();
		fade.messageTarget = target.transform;
		fade.functionName = functionName;
		return fade;
	}

	static void StartScreen()
	{
		MainCamera();
		Make("BGM", 0, 0).AddComponent<BGMPlayer>().bgmClips = new AudioClip[] { Clip("Title Theme", 3), Clip("Battle Theme", 4) };
		GameObject background = Make("Background", 0, 0);
		background.AddComponent<SpriteRenderer>();
		background.AddComponent<ChangeScrollDirection>().scroller = background.AddComponent<UVScroller>();
		ShowCoinData data = Make("CoinData", 0, 0).AddComponent<ShowCoinData>();
		data.coinFont = Font("Coins", -2, 4.5f, "", true);
		data.bestScoreFont = Font("Best Score", 2, 4.5f, "", true);
		BlinkText blink = Make("Blink", 0, 0).AddComponent<BlinkText>();
		blink.restartText = Font("Touch", 0, -1, "touch to start", false);
		FadeTo("Title", blink, "StartBlink");
		ButtonUI button = Sprite("Start Button", 0, -3, "Untagged", 2, 1).AddComponent<ButtonUI>();
		button.messageTarget = Make("StartScene", 0, 0).AddComponent<StartScene>().transform;
		button.functionName = "LoadScene";
	}

	static GameObject Bullet(string name, string tag, BulletMove.BulletType type, float speed, float destroyHeight)
	{
		BulletMove bullet = Sprite(name, 0, 0, tag, 0.2f, 0.4f).AddComponent<BulletMove>();
		bullet.bulletType = type;
		bullet.resourceName = name;
		bullet.moveSpeed = speed;
		bullet.destroyHeight = destroyHeight;
		return Prefab(bullet.gameObject);
	}

	static GameObject Effect(string name, BulletMove.BulletType type)
	{
		GameObject effect = Make(name, 0, 0);
		effect.AddComponent<ParticleSystem>().duration = 0.5f;
		effect.AddComponent<HitEffectLife>().effectType = type;
		return Prefab(effect);
	}

	static GameObject Item(string name)
	{
		ItemMove item = Sprite(name, 0, 0, name, 0.5f, 0.5f).AddComponent<ItemMove>();
		item.resourceName = name;
		item.moveSpeed = 2;
		return Prefab(item.gameObject);
	}

	static Resource Pooled(GameObject prefab, int count)
	{
		return new Resource { resourceName = prefab.name, prefab = prefab, numOfResource = count };
	}

	static void Game()
	{
		MainCamera();
		BGUVScroller scroller = Make("Background", 0, 0).AddComponent<BGUVScroller>();
		scroller.gameObject.AddComponent<SpriteRenderer>();
		scroller.scrollTarget = scroller.gameObject;

		GameObject enemy = Sprite("Enemy", 0, 0, "Enemy", 1, 1);
		EnemyMove move = enemy.AddComponent<EnemyMove>();
		move.resourceName = "Enemy";
		move.hitEffectName = "HitEffect";
		move.speedRange = new Vector2(20, 40);
		move.pointRange = new Vector2(10, 20);
		move.coinLuck = 30;
		move.heartItemLuck = 30;
		move.hitTargetColor = Color.red;
		move.energySlider = Make("Energy Slider", 0, 0.7f, enemy).AddComponent<SliderUI>();
		move.energySlider.bar = Make("Bar", 0, 0.7f, move.energySlider.gameObject).transform;
		EnemyShoot shoot = enemy.AddComponent<EnemyShoot>();
		shoot.bulletName = "EnemyBullet";
		shoot.shootPos = Make("Shoot Position", 0, -0.6f, enemy).transform;
		Prefab(enemy);

		ResourcePool pool = Make("ResourcePool", 0, -20).AddComponent<ResourcePool>();
		pool.freePos = pool.parentPos = pool.transform;
		pool.coinItemName = "Coin";
		pool.heartItemName = "Heart";
		pool.poolResources = new Resource[] {
			Pooled(Bullet("PlayerBullet", "Bullet", BulletMove.BulletType.Player, 10, 6), 10),
			Pooled(Bullet("EnemyBullet", "Enemy", BulletMove.BulletType.Enemy, 3, -6), 10),
			Pooled(enemy, 5), Pooled(Effect("HitEffect", BulletMove.BulletType.Enemy), 3),
			Pooled(Item("Coin"), 3), Pooled(Item("Heart"), 3) };

		GameManager manager = Make("GameManager", 0, 0).AddComponent<GameManager>();
		manager.enemies = new Enemy[] { new Enemy { refEnemy = enemy, spawnTime = 1.5f } };
		manager.spawnXRange = new Vector2(-2.5f, 2.5f);
		manager.gameOverText = Font("Game Over", 0, 0, "Game Over", false);
		ScoreManager score = Make("ScoreManager", 0, 0).AddComponent<ScoreManager>();
		score.scoreText = Font("Score", -2, 4.5f, "0", true);
		score.coinCountText = Font("Coin Count", 2, 4.5f, "0", true);
		score.bestScoreLabel = Font("Best Score Label", 0, -1, "Best Score", false);
		score.bestScoreText = Font("Best Score", 0, -1.5f, "", false);

		GameObject player = Sprite("Player", 0, -3.5f, "Player", 0.8f, 0.8f);
		player.AddComponent<AudioSource>();
		PlayerMove playerMove = player.AddComponent<PlayerMove>();
		playerMove.energyObjects = new GameObject[] { Make("Energy 1", -2.5f, -4.5f), Make("Energy 2", -2, -4.5f), Make("Energy 3", -1.5f, -4.5f) };
		playerMove.deathEffect = Effect("DeathEffect", BulletMove.BulletType.Player);
		PlayerShoot playerShoot = player.AddComponent<PlayerShoot>();
		playerShoot.bulletName = "PlayerBullet";
		playerShoot.shootPos = Make("Shoot Position", 0, -3, player).transform;
		playerShoot.shootClip = Clip("Shot", 0.2f);
		GameStarter starter = Make("GameStarter", 0, 0).AddComponent<GameStarter>();
		starter.player = playerShoot;
		FadeTo("Ready", starter, "StartGame");
	}

	static void Prototype()
	{
		MainCamera();
		GameObject bullet = Sprite("Bullet", 0, 0, "Untagged", 0.2f, 0.4f);
		bullet.layer = 8;
		bullet.AddComponent<MoveBullet>().destroyHeight = 6;
		GameObject player = Sprite("Player", 0, -3.5f, "Player", 0.8f, 0.8f);
		player.AddComponent<MovePlayer>();
		ShootBullet shoot = player.AddComponent<ShootBullet>();
		shoot.bullet = Prefab(bullet);
		shoot.bulletSpawnPos = Make("Shoot Position", 0, -3, player).transform;
		for(int i = 0; i < 3; i++)
		{
			Sprite("Enemy " + i, 2 * i - 2, 3 + 2 * i, "Enemy", 1, 1).AddComponent<MoveEnemy>();
		}
	}
}
