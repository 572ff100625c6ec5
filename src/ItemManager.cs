/*
 * Manages timed pickups. Awake spawns one inactive pickup object per type index from Resources and
 * maps UI grid rows to the same indexes. DropItem periodically activates one of those pickups at a
 * position. GetItem either heals at once or starts a countdown in affectTimer. Tick, called from
 * outside each frame, counts those timers down, animates a sprite overlay on the player for each
 * running effect, and updates or hides the countdown labels. The static helpers read the saved
 * upgrade level per type to derive effect strength, duration and price.
 */
using UnityEngine;

public class ItemManager : Singleton<ItemManager>
{
	public Sprite[] itemSprites;

	public Transform powerTransfrom;

	public SpriteRenderer powerSpriteRenderer;

	public SpriteRenderer moveSpriteRenderer;

	public SpriteRenderer spinSpriteRenderer;

	public SpriteRenderer magnetSpriteRenderer;

	public Sprite[] powerEffectSprites;

	public Sprite[] moveEffectSprites;

	public Sprite[] spinEffectSprites;

	public Sprite[] magnetEffectSprites;

	private Transform itemTrans;

	private SpriteRenderer itemEffectSprite;

	private Animator itemEffectAnimator;

	/// <summary>
	/// Indexed by the integer value of Item.TYPE; the same index selects affectTimer, itemSprites
	/// and activeItemLabel.
	/// </summary>
	private Item[] items;

	/// <summary>
	/// Seconds of effect left per type. Values keep falling below zero after expiry, and only a
	/// value above zero counts as active.
	/// </summary>
	private float[] affectTimer;

	/// <summary>
	/// Countdown of DropItem calls until the next drop.
	/// </summary>
	private int dropRate;

	private int powerSpriteIndex;

	/// <summary>
	/// Time gathered since the overlay's last frame change; the other effect timer fields work the
	/// same way.
	/// </summary>
	private float powerEffectTimer;

	private int moveSpriteIndex;

	private float moveEffectTimer;

	private int spinSpriteIndex;

	private float spinEffectTimer;

	private int magnetSpriteIndex;

	private float magnetEffectTimer;

	public UIGrid activeItem;

	/// <summary>
	/// One label per child row of activeItem, in child order. Tick reads affectTimer at the same
	/// index, so there must be no more rows than item types.
	/// </summary>
	private UILabel[] activeItemLabel;

	private void Awake()
	{
		itemTrans = transform.GetChild(0);
		itemEffectSprite = GetComponentInChildren<SpriteRenderer>();
		itemEffectAnimator = GetComponentInChildren<Animator>();
		// Five slots. Each prefab path is numbered by slot, so prefab item_N must carry the Item
		// for type value N.
		items = new Item[5];
		affectTimer = new float[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			GameObject itemObj = Instantiate(Resources.Load(string.Format("object/item_{0}", i))) as GameObject;
			itemObj.transform.SetParent(transform);
			itemObj.SetActive(false);
			items[i] = itemObj.GetComponent<Item>();
			affectTimer[i] = 0f;
		}
		dropRate = 1;
		activeItemLabel = new UILabel[activeItem.GetChildList().Count];
		for (int j = 0; j < activeItem.GetChildList().Count; j++)
		{
			activeItemLabel[j] = activeItem.GetChildList()[j].GetComponentInChildren<UILabel>();
		}
	}

	public void Reset()
	{
		// Only the timers are cleared; overlays and labels switch off on the next Tick, once
		// IsEffect reports false.
		for (int i = 0; i < affectTimer.Length; i++)
		{
			affectTimer[i] = 0f;
		}
	}

	public void Tick()
	{
		// While the pickup animation plays, its icon follows the player's local position.
		if (itemEffectAnimator.GetCurrentAnimatorStateInfo(0).IsName("getItem"))
		{
			itemTrans.localPosition = Singleton<GameController>.Instance.player.localTrans.localPosition;
		}
		if (IsEffect(Item.TYPE.POWER) && Singleton<GameController>.Instance.player.IsAlive())
		{
			// On first activation the overlay takes the player's second child as its anchor and
			// copies its scale. After that it tracks that child's world position and rotation each
			// frame.
			if (!powerSpriteRenderer.gameObject.activeSelf)
			{
				powerSpriteRenderer.gameObject.SetActive(true);
				powerTransfrom = Singleton<GameController>.Instance.player.transform.GetChild(1);
				powerSpriteRenderer.transform.localScale = powerTransfrom.localScale;
			}
			powerSpriteRenderer.transform.position = powerTransfrom.position;
			powerSpriteRenderer.transform.rotation = powerTransfrom.rotation;
			powerEffectTimer += Time.deltaTime;
			// Advances one sprite every 0.06 s and wraps after the last, so with 4 sprites the
			// index runs 0, 1, 2, 3, 0.
			if (powerEffectTimer > 0.06f)
			{
				powerEffectTimer = 0f;
				powerSpriteIndex = ((powerSpriteIndex + 1 < powerEffectSprites.Length) ? (powerSpriteIndex + 1) : 0);
				powerSpriteRenderer.sprite = powerEffectSprites[powerSpriteIndex];
			}
		}
		else if (powerSpriteRenderer.gameObject.activeSelf)
		{
			powerSpriteRenderer.gameObject.SetActive(false);
		}
		if (IsEffect(Item.TYPE.MOVE_SPEED) && Singleton<GameController>.Instance.player.IsAlive())
		{
			if (!moveSpriteRenderer.gameObject.activeSelf)
			{
				moveSpriteRenderer.gameObject.SetActive(true);
			}
			moveSpriteRenderer.transform.localPosition = Singleton<GameController>.Instance.player.localTrans.localPosition;
			moveEffectTimer += Time.deltaTime;
			if (moveEffectTimer > 0.06f)
			{
				moveEffectTimer = 0f;
				moveSpriteIndex = ((moveSpriteIndex + 1 < moveEffectSprites.Length) ? (moveSpriteIndex + 1) : 0);
				moveSpriteRenderer.sprite = moveEffectSprites[moveSpriteIndex];
			}
		}
		else if (moveSpriteRenderer.gameObject.activeSelf)
		{
			moveSpriteRenderer.gameObject.SetActive(false);
		}
		if (IsEffect(Item.TYPE.SPIN_SPEED) && Singleton<GameController>.Instance.player.IsAlive())
		{
			if (!spinSpriteRenderer.gameObject.activeSelf)
			{
				spinSpriteRenderer.gameObject.SetActive(true);
			}
			spinSpriteRenderer.transform.localPosition = Singleton<GameController>.Instance.player.localTrans.localPosition;
			spinEffectTimer += Time.deltaTime;
			if (spinEffectTimer > 0.06f)
			{
				spinEffectTimer = 0f;
				spinSpriteIndex = ((spinSpriteIndex + 1 < spinEffectSprites.Length) ? (spinSpriteIndex + 1) : 0);
				spinSpriteRenderer.sprite = spinEffectSprites[spinSpriteIndex];
			}
		}
		else if (spinSpriteRenderer.gameObject.activeSelf)
		{
			spinSpriteRenderer.gameObject.SetActive(false);
		}
		if (IsEffect(Item.TYPE.MAGNET) && Singleton<GameController>.Instance.player.IsAlive())
		{
			if (!magnetSpriteRenderer.gameObject.activeSelf)
			{
				magnetSpriteRenderer.gameObject.SetActive(true);
			}
			magnetSpriteRenderer.transform.localPosition = Singleton<GameController>.Instance.player.localTrans.localPosition;
			magnetEffectTimer += Time.deltaTime;
			// The magnet overlay steps more slowly, every 0.09 s.
			if (magnetEffectTimer > 0.09f)
			{
				magnetEffectTimer = 0f;
				magnetSpriteIndex = ((magnetSpriteIndex + 1 < magnetEffectSprites.Length) ? (magnetSpriteIndex + 1) : 0);
				magnetSpriteRenderer.sprite = magnetEffectSprites[magnetSpriteIndex];
			}
		}
		else if (magnetSpriteRenderer.gameObject.activeSelf)
		{
			magnetSpriteRenderer.gameObject.SetActive(false);
		}
		for (int i = 0; i < items.Length; i++)
		{
			// Only pickups now shown on the field are ticked, but every timer is decremented.
			if (items[i].isActiveAndEnabled)
			{
				items[i].Tick();
			}
			affectTimer[i] -= Time.deltaTime;
		}
		for (int j = 0; j < activeItemLabel.Length; j++)
		{
			// The label rounds the time left to whole seconds, so 9.6 shows as 10s.
			if (affectTimer[j] > 0f)
			{
				activeItemLabel[j].text = string.Format("{0:F0}s", affectTimer[j]);
			}
			else
			{
				// Hiding the row and repositioning its grid closes the gap left by the expired
				// entry. This runs on every frame while the timer stays at or below zero.
				activeItemLabel[j].transform.parent.gameObject.SetActive(false);
				activeItemLabel[j].transform.parent.parent.GetComponent<UIGrid>().Reposition();
			}
		}
		// Pressing the 1 key grants a health pickup directly.
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			GetItem(Item.TYPE.HEALTH);
		}
	}

	public bool IsEffect(Item.TYPE type)
	{
		return affectTimer[(int)type] > 0f;
	}

	public void GetItem(Item.TYPE type)
	{
		int index = (int)type;
		// Health is added at once as a fraction of maxLife taken from GetItemEffect, then capped
		// at maxLife. For example, maxLife 100 at level 2 adds 30.
		if (type == Item.TYPE.HEALTH)
		{
			Singleton<GameController>.Instance.player.life += Singleton<GameController>.Instance.player.maxLife * GetItemEffect(Item.TYPE.HEALTH);
			if (Singleton<GameController>.Instance.player.life > Singleton<GameController>.Instance.player.maxLife)
			{
				Singleton<GameController>.Instance.player.life = Singleton<GameController>.Instance.player.maxLife;
			}
		}
		else
		{
			magnetSpriteIndex = 0;
			// Picking up an effect that is already running resets its remaining time to the full
			// duration; the two are not added.
			affectTimer[index] = GetItemEffectTime(type);
			activeItemLabel[index].transform.parent.gameObject.SetActive(true);
			activeItemLabel[index].transform.parent.parent.GetComponent<UIGrid>().Reposition();
		}
		// Both branches show the pickup icon and play getItem, which Tick uses to keep the icon on
		// the player.
		itemEffectSprite.sprite = itemSprites[index];
		itemEffectAnimator.Play("getItem");
	}

	public void DropItem(Vector3 position)
	{
		// dropRate starts at 1, so the first call drops. After that it is reset to 5, so only
		// every fifth call goes on, such as calls 1, 6 and 11.
		if (--dropRate > 0)
		{
			return;
		}
		dropRate = 5;
		int[] candidates = new int[items.Length];
		int count = 0;
		for (int i = 0; i < candidates.Length; i++)
		{
			// A type qualifies only if its saved upgrade level is above zero. Index 4 skips the
			// further checks; every other type must be neither running nor already on the field.
			if (SecurePlayerPrefs.GetInt(string.Format("upgrade_{0}", i), 0) > 0 && (i == 4 || (!(affectTimer[i] > 0f) && !items[i].isActiveAndEnabled)))
			{
				candidates[count++] = i;
			}
		}
		// If no type qualifies, nothing drops, but the five-call countdown is still spent.
		if (count > 0)
		{
			items[candidates[Random.Range(0, count)]].SetItem(position);
		}
	}

	/// <summary>
	/// Returns the current multiplier or amount for a type from the saved upgrade level. Speed
	/// types give 1 when idle and 1.5 plus 0.05 per level while running, so 1.6 at level 2. Magnet
	/// gives 0.05, or 0.35 while running. Power is a 0/1 flag.
	/// </summary>
	public float GetItemEffect(Item.TYPE _type)
	{
		int level = SecurePlayerPrefs.GetInt(string.Format("upgrade_{0}", (int)_type), 0);
		switch (_type)
		{
		case Item.TYPE.POWER:
			return (!IsEffect(Item.TYPE.POWER)) ? 0 : 1;
		case Item.TYPE.MOVE_SPEED:
			return (!IsEffect(Item.TYPE.MOVE_SPEED)) ? 1f : (1.5f + level * 0.05f);
		case Item.TYPE.SPIN_SPEED:
			return (!IsEffect(Item.TYPE.SPIN_SPEED)) ? 1f : (1.5f + level * 0.05f);
		case Item.TYPE.MAGNET:
			return 0.05f + (IsEffect(Item.TYPE.MAGNET) ? 0.3f : 0f);
		case Item.TYPE.HEALTH:
			return 0.2f + level * 0.05f;
		default:
			return 0f;
		}
	}

	/// <summary>
	/// A level of 0 is treated as 1, so an item not yet upgraded shows its first-level figure, such
	/// as 1.5 for speed and 0.55 for magnet. Level 3 gives 1.6 for speed.
	/// </summary>
	public static float GetItemNextEffect(Item.TYPE _type)
	{
		int level = SecurePlayerPrefs.GetInt(string.Format("upgrade_{0}", (int)_type), 0);
		if (level == 0)
		{
			level++;
		}
		switch (_type)
		{
		case Item.TYPE.MOVE_SPEED:
			return 1.5f + (level - 1) * 0.05f;
		case Item.TYPE.SPIN_SPEED:
			return 1.5f + (level - 1) * 0.05f;
		case Item.TYPE.MAGNET:
			return 0.55f + (level - 1) * 0.03f;
		case Item.TYPE.HEALTH:
			return 0.2f + (level - 1) * 0.03f;
		default:
			return 0f;
		}
	}

	/// <summary>
	/// Duration in seconds: 10 at level 0 or 1, plus 2 for each further level, so 14 at level 3.
	/// </summary>
	public static float GetItemEffectTime(Item.TYPE _type)
	{
		int level = SecurePlayerPrefs.GetInt(string.Format("upgrade_{0}", (int)_type), 0);
		if (level == 0)
		{
			level++;
		}
		return 10 + (level - 1) * 2;
	}

	/// <summary>
	/// The base price per type is scaled by 1.5 times the current level, then truncated. Level 0
	/// keeps the base, so power costs 300, then 450 at level 1 and 900 at level 2. Types not listed
	/// cost 0.
	/// </summary>
	public static int GetItemCost(Item.TYPE _type)
	{
		int level = SecurePlayerPrefs.GetInt(string.Format("upgrade_{0}", (int)_type), 0);
		float cost = 0f;
		switch (_type)
		{
		case Item.TYPE.POWER:
			cost = 300f;
			break;
		case Item.TYPE.MOVE_SPEED:
			cost = 200f;
			break;
		case Item.TYPE.SPIN_SPEED:
			cost = 200f;
			break;
		case Item.TYPE.MAGNET:
			cost = 400f;
			break;
		case Item.TYPE.HEALTH:
			cost = 150f;
			break;
		case Item.TYPE.MAX_HP:
			cost = 100f;
			break;
		}
		if (level > 0)
		{
			cost *= level * 1.5f;
		}
		return (int)cost;
	}
}
