/*
 * Flies a plane in a straight line across a square world, carrying at most one collectible, a coin
 * or bux, that pays out when the plane is touched. Respawn puts the plane at a random point near
 * the centre, turns it to a multiple of 45 degrees and pushes it worldSize units forward. Update
 * then moves it along negative local z, back across the centre, and calls Respawn once it passes
 * ±worldSize on x or z. Respawn calls SpawnCoin, and HandleTouch clears the coin, so a plane that
 * has been collected gets a new one on its next pass.
 */
using UnityEngine;

public class Airplane : MonoBehaviour {
	/// <summary>
	/// The collectible parented to the plane; null means there is nothing to collect.
	/// </summary>
	private GameObject	coin;	
	/// <summary>
	/// Prefabs are loaded on the first SpawnCoin that needs them and are then shared by every
	/// plane.
	/// </summary>
	static private Object coinFab;	
	static private Object buxFab;	
	
	private float	speed = 1;
	public BoxCollider	box;
	
	private int		baseCoinChance = 900;
	private float	worldSize = 1280;
	
	public bool HasCoin()
	{
		return (coin != null);
	}
	
	void Awake()
	{
		box = gameObject.GetComponentInChildren<BoxCollider>();
		
		// The collider is tripled so the plane is easier to touch; SpawnCoin places the coin at
		// this enlarged height.
		box.size = new Vector3(box.size.x*3,box.size.y*3,box.size.z*3);
		
		gameObject.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
	}
	
	public void SetSpeed(float s)
	{
		speed = s;
	}
	
	public void Respawn()
	{
		gameObject.transform.position = new Vector3(RXRandom.Range(-320,320),200,RXRandom.Range(-320,320));
		
		gameObject.transform.rotation = Quaternion.identity;
		
		
		int randAngle = 225;
		
		// Picks a multiple of 45 degrees, which replaces the 225 assigned above.
		randAngle = RXRandom.Range(0,8)*45;
		
		gameObject.transform.Rotate(Vector3.up, randAngle);
		
		// Moves the plane worldSize units out along its new heading; because Update moves it
		// backward, it then flies back in across the spawn point.
		gameObject.transform.Translate (0,0, worldSize);
		
		SpawnCoin();		
	}
	
	void Update()
	{	
		if (Application.isEditor && coin != null)
		{
			coin.SetActive(!City.instance.IsBokeh());
		}
		
		
		float dt = Time.deltaTime;
		
		// Caps each step at 1/15 s so a stalled frame can't make the plane jump: at speed 1 it
		// covers 30 units per second and at most 2 units per frame.
		if (dt > 1.0f/15.0f)
			dt = 1.0f/15.0f;
		gameObject.transform.Translate (0,0, -speed* dt*30);	
		
		if (coin != null)
		{
			coin.transform.Rotate(Vector3.up,dt*120);		
		}
		
		
		if (gameObject.transform.position.x < -worldSize ||
			gameObject.transform.position.x > worldSize ||
			gameObject.transform.position.z < -worldSize ||
			gameObject.transform.position.z > worldSize)
			Respawn();
	}
		
	public void SpawnCoin()
	{
		if (coin == null)
		{
			if (coinFab == null)
				coinFab = Resources.Load("Prefabs/coin");
			if (buxFab == null)
				buxFab = Resources.Load("Prefabs/bux");
			
			// Bux is chosen when RXRandom.Int() is a multiple of 13.
			bool bux = (RXRandom.Int() % 13 == 0);
					
			coin = Instantiate(bux ? buxFab : coinFab) as GameObject;
		
			
			coin.transform.SetParent(gameObject.transform,false);
			
			coin.transform.localPosition = new Vector3(0,box.size.y,0);
				
			Transform[] transforms = coin.GetComponentsInChildren<Transform>(true);
			foreach (Transform t in transforms) {
				t.gameObject.layer = LayerMask.NameToLayer("MoneyShot");
			}
			
			// The modulus is 10 minus the EpicLPC upgrade, so at upgrade 0 a multiple of 10 makes
			// a large coin and at upgrade 4 a multiple of 6 does. The doubled scale is how
			// HandleTouch recognises a large one.
			if (RXRandom.Int() % (10 - (int)UpgradeDefs.GetVar(UpgradeVar.EpicLPC)) == 0)
				coin.transform.localScale = Vector3.one*2;
		
		}	
	}
	
	public void HandleTouch()
	{
		Debug.Log(gameObject.name + ": HandleTouch!");
		if (coin != null)
		{
			// An instantiated object keeps the prefab name followed by "(Clone)", so a bux
			// instance still contains "bux".
			bool isBux = (coin.name.Contains("bux"));
			
			string clip = (isBux ? "Bux" : "CoinSmall");
			
			// For example, earnRate 2 and PlaneGiftMult 0.5 give 5*2*1.5 = 15 coins, and 150 if
			// the coin is large. Bux ignores this formula and pays 5, or 50 when large.
			double amt = 5 * Player.earnRate * (1 + UpgradeDefs.GetVar(UpgradeVar.PlaneGiftMult));
			
			if (isBux)
				amt = 5;
				
			if (coin.transform.localScale.x > 1)
			{
				clip = (isBux ? "bux" : "CoinLarge");
				amt *= 10;
				
				if (isBux)
					City.CheckReviewRequest();
			}
			
			Hud.FloatText("<sprite=" + (isBux ? 2 : 1) + ">" + Hud.PreSufStr(amt) + Hud.NumSuffix(amt,false),gameObject.transform.position);
				
			Destroy(coin);
			
			coin = null;
			
			if (isBux)
			{
				Player.bux += amt;
				Player.pig += amt;
			}
			else
			{
				// A coin adds a flat 5 to pig whatever its size, while bux adds its full amount.
				Player.pig += 5;		
				Player.coins += amt;
				City.totalEarn += amt;
			}
			
			NBSoundManager.PlaySound(clip);
			
			
			if (MissionDefs.CurMissionType() == MissionType.PlaneBonusesCollected)
			{
				MissionDefs.AddProgress(1);
			}
			
			NBSocial.IncrementEvent(NBSocial.Evt_PlaneBonusesCollected,1);
		}
	}
	
}
