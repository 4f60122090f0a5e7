// Stand-in for UnityEngine.UI: the widgets keep what the scripts set (texts, images, values) and raise their
// events when the host presses, types or drags; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string shown = "";
		public string text { get { return shown; } set { shown = value ?? ""; } }
		public int fontSize = 14;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		float fill = 1f;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic
	{
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public bool IsInteractable() => interactable;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float min, max = 1f, current;
		public float minValue { get { return min; } set { min = value; Set(current); } }
		public float maxValue { get { return max; } set { max = value; Set(current); } }
		public float value { get { return current; } set { Set(value); } }
		public float normalizedValue { get { return max == min ? 0 : (current - min) / (max - min); } set { Set(min + (max - min) * value); } }
		void Set(float v)
		{
			v = Mathf.Clamp(v, min, max);
			if (v == current) return;
			current = v;
			onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Alphanumeric, EmailAddress, Password }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public ContentType contentType;
		public Color selectionColor = new Color(0.65f, 0.8f, 1f, 0.75f);
		public Text textComponent;
		string value = "";
		public string text
		{
			get { return value; }
			set
			{
				string v = value ?? "";
				if (v == this.value) return;
				this.value = v;
				Redraw();
				onValueChanged.Invoke(v);
			}
		}
		void OnEnable() => Redraw();
		void Redraw() { if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string('*', value.Length) : value; }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public bool horizontal = true, vertical = true;
		Vector2 position = new Vector2(0, 1);
		/// <summary>
		/// Stores the value as given and moves no content; in Unity, setting it scrolls the content
		/// to that position.
		/// </summary>
		public float verticalNormalizedPosition { get { return position.y; } set { position = new Vector2(position.x, value); } }
	}
}

