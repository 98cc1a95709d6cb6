/*
 * Drives aiming and firing for the player. While the button is held on the background, Update
 * turns the current platform toward the pointer. Releasing on the background fires the held
 * projectile, and releasing on the platform rotates the ammo queue. The ammo list holds colour
 * ids: its head is cloned into the muzzle and the next two are shown as previews. LoadSpecialShot
 * pushes the held projectile onto a stack so the special shot fires first. After each shot's
 * cooldown, the stack is popped before a new colour is drawn from those still on the pathways.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameShoot : SingletonBehaviour<GameShoot>
{
    public static Config config = new Config();

    /// <summary>
    /// Blocking also hides the muzzle. While blocked, a press on the background only raises OnShoot
    /// and never launches a projectile.
    /// </summary>
    public static bool Blocked
    {
        get
        {
            return Instance.blocked;
        }
        set
        {
            Instance.blocked = value;
            Game.Character.Muzzle.SetActive(!Instance.blocked);
        }
    }

    /// <summary>
    /// The displaced projectile is hidden and kept on the stack so it returns after the special
    /// shot fires. In Shots mode, the increment offsets the decrement Update makes when this shot
    /// is fired.
    /// </summary>
    public static void LoadSpecialShot(GameObject shot)
    {
        if (Instance.projectile != null)
        {
            Instance.stack.Add(Instance.projectile);
            Instance.projectile.SetActive(false);
        }
        // The shot stays disabled until CoroutineShoot enables it at launch.
        shot.GetComponent<ShotBubble>().enabled = false;
        Instance.projectile = shot;
        Instance.RefreshPosition();
        if (Game.config.levels[Game.CurrentLevel].mode == GameMode.Shots)
        {
            Game.ShotsRemaining++;
        }
    }

    private void OnEnable()
    {
        Game.OnBubblesRemainingChanged += Game_OnBubblesRemainingChanged;
    }

    private void OnDisable()
    {
        Game.OnBubblesRemainingChanged -= Game_OnBubblesRemainingChanged;
    }

    private void Update()
    {
        // On the first frame, three random colours fill the queue and the head is cloned into the
        // muzzle.
        if (!lateStart)
        {
            AddShot(3);
            RefreshAmmo();
            lateStart = true;
        }
        if (Game.IsPaused)
            return;
        if (Game.config.levels[Game.CurrentLevel].mode == GameMode.Shots && 
            Game.ShotsRemaining <= 0)
            return;
        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // hit is a field, so the last raycast result carries over to later frames and is
            // reused by the checks below when the button is not held.
            if (!Physics.Raycast(ray, out hit))
                return;
            if (hit.transform.gameObject != Game.Background)
                return;
            FacePosition(hit.point);
        }

        if (Blocked)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (hit.transform.gameObject == Game.Background)
                {
                    OnShoot();
                }

            }

            return;
        }

        // A default RaycastHit has a null transform until a raycast actually hits something.
        if (hit.transform == null || projectile == null)
            return;

        if (Input.GetMouseButtonUp(0))
        {
            if (hit.transform.gameObject == Game.Background)
            {
                // With allowMultiple false, which is the default, a release is ignored while any
                // shot bubble still exists.
                if (!config.allowMultiple && ShotBubble.all.Count > 0)
                    return;

                Coroutine.Create(this, CoroutineShoot(new Vector3(hit.point.x, hit.point.y, -0.21f)));

                if (Game.config.levels[Game.CurrentLevel].mode == GameMode.Shots && 
                    Game.ShotsRemaining > 0)
                {
                    Game.ShotsRemaining--;
                }
            }
            else if (hit.transform.gameObject == Platform.Current.gameObject)
            {
                DalrilinAudio.Play("ShiftAmmo");

                ShiftAmmo();
                RefreshAmmo();
            }
        }
    }

    private void FacePosition(Vector3 position)
    {
        Vector3 delta = position - Game.Character.transform.position;
        // A target straight above the character gives Atan2(1, 0) = 90 degrees. With Facing 0, the
        // platform turns to 90 degrees about z.
        float angle = Mathf.Atan2(delta.y, delta.x) * 180 / Mathf.PI + Game.Character.Facing;
        Platform.Current.transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    private IEnumerator CoroutineShoot(Vector3 target)
    {
        ShotBubble shot = projectile.UseComponent<ShotBubble>();
        shot.enabled = true;

        // Only a "#"-named projectile consumes the queue head and gets a MatchingBubble. Any other
        // projectile leaves ammo untouched.
        if (Instance.projectile.name.StartsWith("#"))
        {
            shot.AddComponent<MatchingBubble>();
            ammo.RemoveAt(0);
        }

        OnShoot();

        Vector3 delta = target - projectile.transform.position;
        delta.z = 0;
        delta.Normalize();
        shot.Velocity = delta * config.velocityInitial;

        // Unparenting stops the shot from following the muzzle. Clearing projectile lets the step
        // after the cooldown load a replacement.
        projectile.transform.parent = null;
        projectile = null;

        if (Game.Character.animation != null)
        {
            Game.Character.animation.Play("Shoot");
        }

        DalrilinAudio.Play("Shoot");

        yield return config.cooldown;

        // If LoadSpecialShot set a projectile during the cooldown, nothing is reloaded.
        if (projectile == null)
        {
            // The stack is last-in, first-out, so the most recently displaced projectile comes
            // back first. RefreshAmmo still does nothing while more entries remain on the stack.
            if (stack.Count > 0)
            {
                projectile = stack.Last();
                stack.RemoveLast();
                projectile.SetActive(true);

                if (projectile.name.StartsWith("#"))
                {
                    RefreshAmmo();
                }
            }
            else
            {
                // A new colour is drawn only while pathway bubbles remain.
                if (PathwayBubble.all.Count > 0)
                {
                    AddShot(1);

                    if (projectile == null)
                    {
                        RefreshAmmo();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends n ids, each picked by GetRandom from the distinct colours currently available.
    /// </summary>
    private void AddShot(int n = 1)
    {
        List<int> list = GetAvailableList();
        for (int i = 0; i < n; i++)
        {
            ammo.Add(list.GetRandom());
        }
    }

    /// <summary>
    /// Moves the head to the tail, so [2, 0, 4] becomes [0, 4, 2]. This needs a non-empty queue.
    /// </summary>
    private void ShiftAmmo()
    {
        int first = ammo[0];
        ammo.RemoveAt(0);

        ammo.Add(first);
    }

    /// <summary>
    /// Collects the distinct colour ids of bubbles that are attached to a pathway. During the
    /// intro, bubbles count down to W = -WMaximum * wInitialPercent; otherwise only W &gt;= 0
    /// counts. For example, WMaximum 100 and wInitialPercent 0.2 admit W &gt;= -20. The ids are
    /// parsed from names, so "#3" gives 3.
    /// </summary>
    private List<int> GetAvailableList()
    {
        List<int> list = new List<int>();
        for (int i = 0; i < PathwayBubble.all.Count; i++)
        {
            GameObject bubble = PathwayBubble.all[i].gameObject;
            if (PathwayBubble.all[i].Pathway == null)
                continue;

            float wMinimum;
            if (GameIntro.Instance.enabled)
            {
                wMinimum = -PathwayBubble.all[i].Pathway.WMaximum * Game.config.levels[Game.CurrentLevel].wInitialPercent;
            }
            else
            {
                wMinimum = 0;
            }
            if (PathwayBubble.all[i].W < wMinimum)
                continue;

            int id = int.Parse(bubble.name.TrimStart(new char[] { '#' }));

            if (!list.Contains(id))
                list.Add(id);
        }
        return list;
    }

    private void RefreshAmmo()
    {
        // While special shots are stacked, the held projectile is left in place. Otherwise it is
        // destroyed and replaced by a clone of the prototype for ammo[0], which must exist.
        if (stack.Count > 0)
            return;
            
        Destroy(projectile);

        projectile = Game.Prototypes.Bubbles[ammo[0]].Clone();
        RefreshPosition();

        RefreshNext();
    }

    /// <summary>
    /// When the bubble count changes, any queued colour no longer on the board is replaced with an
    /// available one. The muzzle is reloaded only if a replacement happened, and the queue is left
    /// alone when no colours are available.
    /// </summary>
    private void VerifyAmmo()
    {
        List<int> available = GetAvailableList();

        bool anyReplaced = false;
        if (available.Count > 0)
        {
            for (int i = 0; i < ammo.Count; i++)
            {
                if (!available.Contains(ammo[i]))
                {
                    ammo[i] = available.GetRandom();
                    anyReplaced = true;
                }
            }
        }

        if (anyReplaced)
        {
            RefreshAmmo();
        }
    }

    private void RefreshPosition()
    {
        if (projectile == null)
            return;

        projectile.transform.parent = Game.Character.Muzzle.transform;
        projectile.transform.localPosition = new Vector3(0, 0, 0);
    }

    private void RefreshNext()
    {
        // With fewer than three queued ids, the previous preview sprites stay as they are.
        if (ammo.Count > 2)
        {
            Platform.Current.Next.SetSprite("Next" + PathwayBubble.names[ammo[1]]);
            Platform.Current.Nexter.SetSprite("Next" + PathwayBubble.names[ammo[2]]);
        }
    }

    private void Game_OnBubblesRemainingChanged()
    {
        if (PathwayBubble.all.Count > 0)
        {
            VerifyAmmo();
        }
    }

    public class Config
    {
        public bool allowMultiple = false;
        public float velocityInitial = 7;
        public float cooldown = 0.2f;
    }
   
    /// <summary>
    /// Starting with an empty delegate means OnShoot() can be invoked without a null check even
    /// when nothing has subscribed.
    /// </summary>
    public static event Callback OnShoot = delegate() { };
    
    private RaycastHit hit = new RaycastHit();
    private List<int> ammo = new List<int>();
    private List<GameObject> stack = new List<GameObject>();
    private GameObject projectile;
    private bool blocked;
    private bool lateStart;
}
