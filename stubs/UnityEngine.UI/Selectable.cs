// Stand-in for Unity UI's controls: Selectable, Button, Toggle with ToggleGroup, Slider and InputField. They
// hold their values and fire their events as Unity does. No event system casts rays here: the mouse messages
// the host sends for a click on the control's object (OnMouseUpAsButton, OnMouseDown) press it, unless it or
// a CanvasGroup above it is not interactable.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;

		// Whether a pointer may use it: active, enabled, interactable, and no CanvasGroup above it says no.
		internal bool IsInteractable()
		{
			if (!interactable || !isActiveAndEnabled) return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
					if (!g.interactable || !g.blocksRaycasts) return false;
			return true;
		}
		public virtual void Select() { }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();
		void OnMouseUpAsButton() { if (IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		public readonly ToggleEvent onValueChanged = new ToggleEvent();
		bool _isOn;
		ToggleGroup _group;

		public ToggleGroup group
		{
			get { return _group; }
			set { if ((object)_group != null) _group.toggles.Remove(this); _group = value; Register(); if (_isOn && (object)_group != null) _group.TurnOthersOff(this); }
		}
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				if (value && (object)_group != null) _group.TurnOthersOff(this);
				onValueChanged.Invoke(value);
			}
		}
		void Register() { if ((object)_group != null && !_group.toggles.Contains(this)) _group.toggles.Add(this); }
		void OnEnable() { Register(); }
		void OnMouseUpAsButton()
		{
			if (!IsInteractable()) return;
			if (_isOn && (object)_group != null && !_group.allowSwitchOff) return;
			isOn = !_isOn;
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;
		internal readonly List<Toggle> toggles = new List<Toggle>();
		internal void TurnOthersOff(Toggle on)
		{
			foreach (var t in toggles.ToArray()) if (t != on && t && t.group == this) t.isOn = false;
		}
		public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t && t.group == this && t.isOn).ToList(); }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public readonly SliderEvent onValueChanged = new SliderEvent();
		float _min, _max = 1f, _value;

		public float value { get { return _value; } set { Set(value); } }
		void Set(float v)
		{
			v = Mathf.Clamp(v, Mathf.Min(_min, _max), Mathf.Max(_min, _max));
			if (_value == v) return;
			_value = v;
			onValueChanged.Invoke(v);
		}
	}

	// Keeps its text and focus. The host types into the focused field with InputField.TypeText.
	public class InputField : Selectable
	{
		public static InputField focused;
		public string text = "";

		public bool isFocused { get { return focused == this && isActiveAndEnabled; } }
		// Focus selects the whole text, so what is typed next replaces it.
		bool selectAll;
		public void ActivateInputField() { focused = this; selectAll = true; }
		public override void Select() { ActivateInputField(); }
		void OnMouseDown() { if (IsInteractable()) ActivateInputField(); }
		void OnDisable() { if (focused == this) focused = null; }

		// The host's side: text typed into the focused field ('\b' deletes the last character).
		// A placeholder field of the blank scene takes the text too.
		public static bool TypeText(string s)
		{
			var f = focused;
			if ((object)f == null || !f.isFocused || !f.interactable) return false;
			if (f.selectAll) { f.text = ""; f.selectAll = false; }
			f.text = GUI.Typed(f.text, s ?? "");
			return true;
		}
	}
}
