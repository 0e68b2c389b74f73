/*
 * Moves boats along a shared, ordered chain of turn points and carries an optional collectible
 * paid out on touch, in the same way as the planes. Respawn starts a boat at the first point, or
 * at a given point, facing the next one. Update steers toward point lastTurnPoint+1, moves
 * forward, advances lastTurnPoint on arrival and respawns at the end of the chain. Coins appear on
 * respawn and at random while the boat is moving. Touching a boat without a coin plays a vehicle
 * sound for the current world.
 */
using UnityEngine;
using System.Linq;

public class Boat : MonoBehaviour {
	/// <summary>
	/// Cached for every boat; it is filled once from the objects tagged boatpoint and sorted by
	/// sibling index, so the hierarchy order sets the route.
	/// </summary>
	public static GameObject[] turnPoints;
	private	GameObject	coin;	
	static private Object coinFab;	
	static private Object buxFab;
	
	
	public int lastTurnPoint = 0;
	
	public BoxCollider	box;
	
	private float	speed = 1;
	private	float	curSpeed = 1;
	private int		baseCoinChance = 3600;
	private Vector3	dist;
	
	public bool HasCoin()
	{
		return (coin != null);
	}
	
	public static void CheckPoints()
	{
		// Searches the scene only while the cache is empty, so points added later are not picked
		// up.
		if (turnPoints == null || turnPoints.Length == 0)
		{
			turnPoints = GameObject.FindGameObjectsWithTag("boatpoint");
			
			turnPoints = turnPoints.OrderBy(item => item.transform.GetSiblingIndex ()).ToArray();
		}
	}
	
	void Awake()
	{
		CheckPoints();
		box = gameObject.GetComponentInChildren<BoxCollider>();

		box.size = new Vector3(box.size.x*3,box.size.y*3,box.size.z*3);
		
		gameObject.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
		
		Quaternion newRot = new Quaternion();
		
		// Turns the collider child to face backward relative to the boat.
		newRot.SetLookRotation(Vector3.back,Vector3.up);
		box.gameObject.transform.localRotation = newRot;
	}
	
	public void SetSpeed(float s)
	{
		speed = s;
		curSpeed = speed;
	}
	
	public void Respawn(GameObject usePoint = null)
	{
		CheckPoints();
		
		// This random pair is only used when usePoint is given; otherwise the boat starts at point
		// 0.
		int point0 = RXRandom.Range(0, turnPoints.Length-2);
		int point1 = point0 + 1;
		
		
		if (usePoint != null)
		{
			// If usePoint matches no point, the random pair computed above is kept.
			for (int i = 0; i < turnPoints.Length; ++i)
			{
				if (turnPoints[i] == usePoint)
				{
					point0 = i;
					point1 = i+1;
				}
			}
		}
		
		GameObject start = (usePoint == null ? turnPoints[0] : turnPoints[point0]);
		
		GameObject dest0 = (usePoint == null ? turnPoints[1] : turnPoints[point1]);
		
		Vector3 point = start.transform.position;
		
		// With usePoint given, the boat heads for the point after usePoint; without it, it heads
		// for point 1.
		lastTurnPoint = (usePoint == null ? 0 : point0);
		
		gameObject.transform.position = new Vector3(point.x,point.y,point.z);
		
		gameObject.transform.rotation = Quaternion.identity;
		
		gameObject.transform.LookAt(dest0.transform);
		
		SpawnCoin();		
	}
	
	void Update()
	{
		if (Application.isEditor && coin != null)
		{
			coin.SetActive(!City.instance.IsBokeh());
		}
		
		
		float dt = Time.deltaTime;
		
		if (dt > 1.0f/15.0f)
			dt = 1.0f/15.0f;
		
		int brakeDist = 0;
		
		Vector3 vectorToTarget = turnPoints[(lastTurnPoint+1)%turnPoints.Length].transform.position - gameObject.transform.position;
		// RotateTowards turns at most 0.1 radians per second of real frame time, which is not
		// capped like dt, so boats take wide, gradual turns.
		float turnSpeed = 0.1f * Time.deltaTime;
		Vector3 newDir = Vector3.RotateTowards(gameObject.transform.forward, vectorToTarget, turnSpeed, 0.0F);
		gameObject.transform.rotation = Quaternion.LookRotation(newDir);
		
		if (brakeDist == 0 && curSpeed < speed)
		{
			curSpeed+=Time.deltaTime;		
			if (curSpeed > speed)
				curSpeed = speed;
		}
					
		// Forward motion is a fixed 0.25*30 = 7.5 units per second, at most 0.5 units per capped
		// frame.
		gameObject.transform.Translate (0,0, 0.25f* dt*30);	
		
		if (coin != null)
		{
			coin.transform.Rotate(Vector3.up,dt*120);		
		}
		
		dist = gameObject.transform.position - turnPoints[lastTurnPoint+1].transform.position;
		// Arrival means being within 5 units on both x and z; height is ignored.
		if(Mathf.Abs(dist.x) <= 5f && Mathf.Abs(dist.z) <= 5f)
		{
			// Reaching the last point restarts the boat at point 0.
			if(lastTurnPoint+1 == turnPoints.Length-1)
			{
				Respawn();
			}
			else
			{
				lastTurnPoint++;	
			}
		}
		
		// Each frame a new coin is spawned when RXRandom.Int() is a multiple of 3600; SpawnCoin
		// does nothing while a coin is still present.
		if (RXRandom.Int() % (baseCoinChance)== 0)
			SpawnCoin();
				
	}
		
	public void SpawnCoin()
	{
		if (coin == null)
		{
			if (coinFab == null)
				coinFab = Resources.Load("Prefabs/coin");
			if (buxFab == null)
				buxFab = Resources.Load("Prefabs/bux");
			
			bool bux = (RXRandom.Int() % 13 == 0);
					
			coin = Instantiate(bux ? buxFab : coinFab) as GameObject;
		
			
			coin.transform.SetParent(gameObject.transform,false);
			
			// Sits a quarter of the tripled collider height above the boat, lower than on planes.
			coin.transform.localPosition = new Vector3(0,(box.size.y*0.25f),0);
								
			Transform[] transforms = coin.GetComponentsInChildren<Transform>(true);
			foreach (Transform t in transforms) {
				t.gameObject.layer = LayerMask.NameToLayer("MoneyShot");
			}
			
			
			// The modulus is 10 minus the EpicLBC upgrade, so at upgrade 3 a multiple of 7 doubles
			// the coin's scale, and HandleTouch pays ten times for it.
			if (RXRandom.Int() % (10-(int)UpgradeDefs.GetVar(UpgradeVar.EpicLBC)) == 0)
				coin.transform.localScale = Vector3.one*2;
			
			
			// Counts the boat's own transform and its active descendants, now including the
			// coin's; above four, the whole boat is deactivated.
			if(transform.gameObject.GetComponentsInChildren<Transform>().Length > 4)
			{
				this.transform.gameObject.SetActive(false);
			}
		}	
	}
	
	public void HandleTouch()
	{
		Debug.Log(gameObject.name + ": HandleTouch!");
		if (coin != null)
		{
			bool isBux = (coin.name.Contains("bux"));
			
			string clip = (isBux ? "Bux" : "CoinSmall");
			
			// Example: earnRate 2 and BoatGiftMult 0 give 15*2 = 30 coins, and 300 if the coin is
			// large. Bux pays 10, or 100 when large.
			double amt = 15 * Player.earnRate * (1 + UpgradeDefs.GetVar(UpgradeVar.BoatGiftMult));
			
			if (isBux)
				amt = 10;
			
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
				// A coin adds a flat 10 to pig, while bux adds its full amount.
				Player.pig += 10;
				Player.coins += amt;
				City.totalEarn += amt;
			}
			
			if (MissionDefs.CurMissionType() == MissionType.BoatBonusesCollected)
			{
				MissionDefs.AddProgress(1);
			}
			
			NBSocial.IncrementEvent(NBSocial.Evt_BoatBonusesCollected,1);
			
			NBSoundManager.PlaySound (clip);
		}
		else
		{		
			// World 0 plays the ship sound and any higher world the rover sound.
			if (City.WorldNum() == 0)
			{
				NBSoundManager.PlaySound ("ship");
			}
			else if (City.WorldNum() > 0)
			{
				NBSoundManager.PlaySound ("rover");
			}		
		}
	}

}
