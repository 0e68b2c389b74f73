/*
 * Drives cars along a network of objects tagged "carpoint". Each car raycasts backward along its
 * forward axis to find the nearest CarPoint, moves toward it and, on arrival, snaps onto it and
 * turns the way that point dictates. Turn targets are cached per point and heading in a static
 * dictionary shared by all cars. A car may randomly carry a coin or bux pickup, which enlarges its
 * collider. HandleTouch pays out the pickup and removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Car : MonoBehaviour
{
    /// <summary>
    /// Static state filled once by CheckPoints and shared by every car. The cache is created at the
    /// same time.
    /// </summary>
    public static GameObject[] turnPoints;

    public GameObject lastTurnPoint;
    public GameObject nextTurnPoint;
    public float speed = 0.4f;
    /// <summary>
    /// Ceiling that speed recovers toward each frame.
    /// </summary>
    float baseSpeed = 0.4f;

    GameObject coin;
    static UnityEngine.Object coinFab;
    static UnityEngine.Object buxFab;

    public BoxCollider box;
    /// <summary>
    /// normBoxSize is the collider size without a pickup and coinBoxSize the size with one. Both
    /// are fixed in Start.
    /// </summary>
    Vector3 normBoxSize;
    Vector3 coinBoxSize;

    /// <summary>
    /// Maps a turn point name plus a truncated heading to the next turn point found from there.
    /// </summary>
    public static Dictionary<string, GameObject> nextPointCache;
    /// <summary>
    /// Base divisor for the per-frame random coin spawn.
    /// </summary>
    int baseCoinChance = 900;

    public bool HasCoin()
    {
        return coin != null;
    }

    /// <summary>
    /// Searches the scene only while the array is null or empty, so repeated calls just return.
    /// </summary>
    public static void CheckPoints()
    {
        if (turnPoints == null || turnPoints.Length == 0)
        {
            turnPoints = GameObject.FindGameObjectsWithTag("carpoint");
            nextPointCache = new Dictionary<string, GameObject>();
        }
    }

    // Use this for initialization
    void Start ()
    {
        CheckPoints();

        box = gameObject.GetComponentInChildren<BoxCollider>();
        box.isTrigger = false;
        // coinBoxSize is the original collider scaled by (2, 6, 2) and then by 3. The normal size
        // is then zeroed, so a car without a pickup has a zero-size collider.
        normBoxSize = new Vector3(box.size.x * 2, box.size.y * 6, box.size.z * 2);
        coinBoxSize = normBoxSize * 3f;
        normBoxSize = new Vector3(0f, 0f, 0f);
        box.size = normBoxSize;

        // Starts with a pickup when Int() is a multiple of 9.
        if (RXRandom.Int() % 9 == 0)
        {
            SpawnCoin();
        }
    }

    public void CastNextTurnPoint()
    {
        CheckPoints();

        // The key is the point name without "carpoint" plus each forward component truncated to
        // int. Point "carpoint12" facing (0, 0, -1) gives "1200-1".
        string key = lastTurnPoint.name.Replace("carpoint", string.Empty) + ((int)gameObject.transform.forward.x) + ((int)gameObject.transform.forward.y) + ((int)gameObject.transform.forward.z);
        if (nextPointCache.ContainsKey(key))
        {
            nextTurnPoint = nextPointCache[key];
            return;
        }

        // Casts up to 1500 units along -forward, the direction the car moves, and keeps the
        // nearest CarPoint other than the last one. A null result is cached too.
        RaycastHit[] hits = Physics.RaycastAll(new Ray(gameObject.transform.position, -gameObject.transform.forward), 1500);
        float distance = float.MaxValue;

        for (int i = 0; i < hits.Length; i++)
        {
            RaycastHit hit = hits[i];
            if (hit.collider.gameObject != lastTurnPoint && hit.collider.gameObject.GetComponent<CarPoint>() != null)
            {
                if (hit.distance < distance)
                {
                    nextTurnPoint = hit.collider.gameObject;
                    distance = hit.distance;
                }
            }
        }

        nextPointCache[key] = nextTurnPoint;
    }

    // Update is called once per frame
    void Update ()
    {
        if (nextTurnPoint == null)
        {
            CastNextTurnPoint();
        }

        // In the editor only, the pickup is hidden while the city reports bokeh.
        if (Application.isEditor && coin != null)
        {
            coin.SetActive(!City.instance.IsBokeh());
        }

        // Caps the step at 1/15 s, so a long frame cannot carry the car far past a point.
        float timeStep = Time.deltaTime;
        if (timeStep > 1f / 15f)
        {
            timeStep = 1f / 15f;
        }

        if (nextTurnPoint != null)
        {
            GameObject point = nextTurnPoint;
            Vector3 distance = gameObject.transform.position - point.transform.position;
            // Arrival counts within 0.5 on x and z, with height ignored. Clearing nextTurnPoint
            // makes the next frame look for a new target.
            if (Mathf.Abs(distance.x) <= 0.5f && Mathf.Abs(distance.z) <= 0.5f && point != lastTurnPoint)
            {
                gameObject.transform.position = point.transform.position;

                lastTurnPoint = point;
                nextTurnPoint = null;

                CarPoint carPoint = point.GetComponent<CarPoint>();
                Quaternion q = new Quaternion();
                // The car moves opposite its facing, so West faces +x and travels toward -x. The
                // point's pitch is then applied about the local x axis.
                switch (carPoint.GetTurn())
                {
                    case CarPoint.Direction.West: q.SetLookRotation(Vector3.right, Vector3.up); break;
                    case CarPoint.Direction.South: q.SetLookRotation(Vector3.forward, Vector3.up); break;
                    case CarPoint.Direction.East: q.SetLookRotation(Vector3.left, Vector3.up); break;
                    case CarPoint.Direction.North: q.SetLookRotation(Vector3.back, Vector3.up); break;
                }

                gameObject.transform.rotation = q;

                if (carPoint.pitch != 0f)
                {
                    gameObject.transform.Rotate(Vector3.right, carPoint.pitch);
                }
            }
        }

        // A slowed car regains 0.5 speed per second up to baseSpeed.
        if (speed < baseSpeed)
        {
            speed += 0.5f * timeStep;
        }
        if (speed > baseSpeed)
        {
            speed = baseSpeed;
        }

        if (nextTurnPoint != null)
        {
            // Moves only while a target is known. At speed 0.4 and 1/60 s this is 0.2 units per
            // frame.
            gameObject.transform.Translate(0f, 0f, -speed * timeStep * 30f);
        }

        if (coin != null)
        {
            // Pickup spins at 120 degrees per second.
            coin.transform.Rotate(Vector3.up, timeStep * 120f);
        }

        // The divisor is ((cityLvl - 1) % 8 + 1) * 900 minus EpicCarCoinRate * 60. With no
        // upgrade, city level 1 or 9 gives 900 and level 8 gives 7200.
        if (RXRandom.Int() % (((Player.cityLvl - 1) % 8 + 1) * baseCoinChance - (int)(UpgradeDefs.GetVar(UpgradeVar.EpicCarCoinRate) * 60)) == 0)
        {
            SpawnCoin();
        }
    }

    /// <summary>
    /// Holds at most one pickup at a time. Prefabs load on first use and are kept in static fields.
    /// </summary>
    public void SpawnCoin()
    {
        if (coin != null)
        {
            return;
        }

        if (coinFab == null)
        {
            coinFab = Resources.Load("Prefabs/coin");
        }
        if (buxFab == null)
        {
            buxFab = Resources.Load("Prefabs/bux");
        }

        // The pickup is bux when Int() + 1 is a multiple of 13, and a coin otherwise.
        bool bux = ((RXRandom.Int() + 1) % 13 == 0);
        coin = Instantiate(!bux ? coinFab : buxFab) as GameObject;

        coin.transform.SetParent(gameObject.transform, worldPositionStays: false);
        coin.transform.localPosition = new Vector3(0f, 6f, 0f);
        // The enlarged collider gives the car a touchable size while it carries a pickup.
        box.size = coinBoxSize;

        foreach (var t in coin.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = LayerMask.NameToLayer("MoneyShot");
        }

        // Doubles the pickup's size when Int() is a multiple of (10 - EpicLCC). HandleTouch reads
        // that scale as "large".
        if (RXRandom.Int() % (10 - (int)UpgradeDefs.GetVar(UpgradeVar.EpicLCC)) == 0)
        {
            coin.transform.localScale = Vector3.one * 2;
        }
    }

    public void HandleTouch()
    {
        Debug.Log(gameObject.name + ": HandleTouch!");

        if (coin != null)
        {
            bool bux = (coin.name.Contains("bux"));
            string soundName = !bux ? "CoinSmall" : "Bux";

            // A coin pays 0.5 × earnRate × (1 + CarGiftMult), and bux pays a flat 1. A large
            // pickup pays ten times as much: earnRate 20 with a 0.5 multiplier gives 15, or 150
            // when large.
            double baseEarn = 0.5d * Player.earnRate * (1d + UpgradeDefs.GetVar(UpgradeVar.CarGiftMult));
            if (bux)
            {
                baseEarn = 1d;
            }

            if (coin.transform.localScale.x > 1f)
            {
                soundName = !bux ? "CoinLarge" : "bux";
                baseEarn *= 10;

                if (bux)
                {
                    City.CheckReviewRequest();
                }
            }

            Hud.FloatText("<sprite=" + (!bux ? "1" : "2") + ">" + Hud.PreSufStr(baseEarn) + Hud.NumSuffix(baseEarn, false), gameObject.transform.position);
            GameObject.Destroy(coin);
            coin = null;
            // Restores the zero-size collider now that the pickup is gone.
            box.size = normBoxSize;

            // Bux adds its amount to both bux and pig. A coin adds 1 to pig and its amount to
            // coins and totalEarn.
            if (bux)
            {
                Player.bux += baseEarn;
                Player.pig += baseEarn;
            }
            else
            {
                Player.pig += 1;
                Player.coins += baseEarn;
                City.totalEarn += baseEarn;
            }

            NBSoundManager.PlaySound(soundName);

            if (MissionDefs.CurMissionType() == MissionType.CarBonusesCollected)
            {
                MissionDefs.AddProgress(1);
            }

            NBSocial.IncrementEvent(NBSocial.Evt_CarBonusesCollected, 1);
        }
        else
        {
            // Touching a car without a pickup only plays a sound.
            NBSoundManager.PlaySound("鸣笛");
        }
    }

    /// <summary>
    /// Draws the turn-point search direction in the editor, 1024 units long.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawRay(gameObject.transform.position, -gameObject.transform.forward * 1024f);
    }
}
