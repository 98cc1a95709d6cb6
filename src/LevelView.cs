/*
 * Presents one map button for a level. Setting Number labels it one-based, chooses a color from
 * the level's time or shot limit and an icon from its mode, or hides the button past the
 * configured levels. Stars shows that many of three star objects, and Locked dims or restores the
 * color and turns clicks off or on. Number must be set before Locked, because Locked reads the
 * color Number picks. Clicks open a tutorial for the first two levels and power-up selection for
 * the rest.
 */
using System.Collections.Generic;
using UnityEngine;

class LevelView : MonoBehaviour
{
	private tk2dTextMesh textMeshNumber;
	private List<GameObject> listStars;
	private tk2dSprite sprite;
	private tk2dSprite icon;
	private tk2dUIItem button;
	private tk2dUIColorItem colorItem;
	private int number;
	private int stars;
	private bool locked;
	private Color color;

	public int Number
	{
		get
		{
			return number;
		}
		set
		{
			number = value;
			textMeshNumber.text = (number + 1) + string.Empty;
			if(number < Game.config.levels.Length)
			{
				// A time limit takes precedence over a shot limit; a level with neither gets the
				// third color.
				if(Game.config.levels[number].time != 0.0f)
				{
					color = new Color32(255, 127, 15, 255);
				}
				else if(Game.config.levels[number].shots != 0)
				{
					color = new Color32(99, 255, 45, 255);
				}
				else
				{
					color = new Color32(25, 209, 244, 255);
				}
				if(Game.config.levels[number].mode == GameMode.Classic)
				{
					icon.SetSprite("ModeClassic");
				}
				else if(Game.config.levels[number].mode == GameMode.Time)
				{
					icon.SetSprite("ModeTime");
				}
				else if(Game.config.levels[number].mode == GameMode.Shots)
				{
					icon.SetSprite("ModeShots");
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}

	public int Stars
	{
		get
		{
			return stars;
		}
		set
		{
			stars = value;
			// The value must be 0 to 3: the list holds three stars, and a negative value makes the
			// second loop index below zero.
			for(int i = 0; i < stars; i++)
			{
				listStars[i].SetActive(true);
			}
			for(int i = stars; i < 3; i++)
			{
				listStars[i].SetActive(false);
			}
		}
	}

	public bool Locked
	{
		get
		{
			return locked;
		}
		set
		{
			locked = value;
			if(locked)
			{
				// Multiplying the color by 0.5 also halves alpha, from 1 to 0.5 for these opaque
				// colors. The pressed color at 0.8 likewise scales alpha.
				sprite.color = color * 0.5f;
				icon.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
				button.enabled = false;
			}
			else
			{
				sprite.color = color;
				icon.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
				colorItem.OnUpColor = color;
				colorItem.OnDownColor = color * 0.8f;
				button.enabled = true;
			}
			// The number text takes the sprite's alpha: 0.5 when locked, 1 when unlocked.
			var c = textMeshNumber.color;
			c.a = sprite.color.a;
			textMeshNumber.color = c;
		}
	}

	private void Awake()
	{
		textMeshNumber = gameObject.FindChild("Number").GetComponent<tk2dTextMesh>();
		listStars = new List<GameObject>();
		for(int i = 0; i < 3; i++)
		{
			listStars.Add(gameObject.FindChild("Stars/#" + i));
		}
		sprite = GetComponent<tk2dSprite>();
		icon = gameObject.FindChild("Icon").GetComponent<tk2dSprite>();
		button = GetComponent<tk2dUIItem>();
		colorItem = GetComponent<tk2dUIColorItem>();
	}

	private void OnEnable()
	{
		button.OnClick += button_OnClick;
	}

	private void OnDisable()
	{
		button.OnClick -= button_OnClick;
	}

	private void button_OnClick()
	{
		// Numbers are zero-based, so the first two levels open their tutorial popups instead of
		// power-up selection.
		if(number == 0)
		{
			Tutorial0.Popup.Show(false);
		}
		else if(number == 1)
		{
			Tutorial1.Popup.Show(false);
		}
		else
		{
			PowerUpSelectUI.Level = number;
			PowerUpSelectUI.Popup.Show(false);
		}
	}
}
