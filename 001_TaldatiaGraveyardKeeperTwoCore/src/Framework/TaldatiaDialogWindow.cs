using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Logging;
using LazyBearTechnology;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework;

/// <summary>
/// The game's own confirmation and report windows, opened from a menu row. Calling their Open
/// directly would leave the window closed for good, because a close it never asked for turns
/// the window off and a reopen does nothing.
/// </summary>
internal sealed class TaldatiaDialogWindow : IDisposable
{
	private const int _characterLimit = 200;
	private static TaldatiaDialogWindow _open;

	private readonly UIDialogWindow _window;
	private readonly Action _dismissed;
	private readonly ManualLogSource _logger;
	private TMP_InputField _field;
	private GameObject _marker;
	private bool _closed;

	private TaldatiaDialogWindow(UIDialogWindow window, Action dismissed, ManualLogSource logger)
	{
		_window = window;
		_dismissed = dismissed;
		_logger = logger;
	}

	/// <summary>
	/// Builds the windows as the game creates them, right after the game state has loaded. The
	/// bug report window adds its one game object when the game asks for the windows, by which
	/// point Open has already asked whether it exists and refused to open it.
	/// </summary>
	internal static void OnGameStarted()
	{
		LazyUI.GetWindow<UIDialogWindow>();
		LazyUI.GetWindow<UIBugReportWindow>();
	}

	/// <summary>
	/// A one-line text entry, built from the bug report window's own template so it is the game's
	/// field and not a guess at an UnityEngine.UI.InputField. Submitting the field with Enter
	/// confirms it. The window is cut down to its title, the field and the two buttons, the
	/// game's input is held off while the field has the focus, and esc means cancel.
	/// </summary>
	internal static IDisposable Prompt(string title, string current, string placeholder, Action<string> onSave,
		Action onCancel, ManualLogSource logger)
	{
		UIBugReportWindow report = LazyUI.GetWindow<UIBugReportWindow>();
		TMP_InputField template = report == null ? null
			: report.GetComponentsInChildren<TMP_InputField>(true)
				.FirstOrDefault(field => field.name == "Title");
		if (template == null)
			return TaldatiaUndo.None;

		TaldatiaDialogWindow dialog = Begin(onCancel, logger, out Transform content);
		if (dialog == null)
			return TaldatiaUndo.None;

		GameObject field = UnityEngine.Object.Instantiate(template.gameObject, content);
		TMP_InputField input = field.GetComponent<TMP_InputField>();
		dialog._field = input;
		List<UIDialogWindowData.ButtonData> buttons = new()
		{
			new UIDialogWindowData.ButtonData(() => dialog.Save(onSave), LLBase.L(""),
				null, true, GameKey.Select, ""),
			new UIDialogWindowData.ButtonData(dialog.Dismiss, LLBase.L("btn_cancel"),
				null, true, GameKey.Back, ""),
		};
		// Showing the dialog clears its description and title, which are shared with the
		// game's own confirmations, so it goes up first and the field is written into it.
		dialog.Show(new UIDialogWindowData(title, "", buttons)
		{
			ShowCloseButton = true,
			CloseButtonAction = dialog.Dismiss
		}, content);

		input.characterLimit = _characterLimit;
		input.lineType = TMP_InputField.LineType.SingleLine;
		input.richText = false;
		input.onSubmit.AddListener(_ => dialog.Save(onSave));
		input.text = current;
		if (input.placeholder is TMP_Text hint)
			hint.text = placeholder;
		field.transform.SetSiblingIndex(1);
		field.SetActive(true);
		// The field goes down with the window when the screen cancels it.
		field.AddComponent<Guard>().Set(dialog.Dismiss);
		LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)dialog._window.transform);
		return dialog;
	}

	/// <summary>
	/// A yes-or-no window in the game's own style, for what opening a prompt would otherwise
	/// discard. Escape answers no.
	/// </summary>
	internal static IDisposable Confirm(string title, string message, Action onYes, Action onNo,
		ManualLogSource logger)
	{
		TaldatiaDialogWindow dialog = Begin(onNo, logger, out Transform content);
		if (dialog == null)
			return TaldatiaUndo.None;
		dialog.Show(new UIDialogWindowData(title, message, () => dialog.Answer(onYes), dialog.Dismiss, true)
		{
			ShowCloseButton = true,
			CloseButtonAction = dialog.Dismiss
		}, content);
		return dialog;
	}

	/// <summary>
	/// A window that only says something, with one button that closes it.
	/// </summary>
	internal static IDisposable Message(string title, string message, Action onOk, ManualLogSource logger)
	{
		TaldatiaDialogWindow dialog = Begin(onOk, logger, out Transform content);
		if (dialog == null)
			return TaldatiaUndo.None;
		UIDialogWindowData.ButtonData button = new(dialog.Dismiss, LLBase.L(""), null, true, GameKey.Select, "");
		dialog.Show(new UIDialogWindowData(title, message, button)
		{
			CloseButtonAction = dialog.Dismiss
		}, content);
		return dialog;
	}

	public void Dispose()
	{
		if (_closed)
			return;
		_closed = true;
		if (ReferenceEquals(_open, this))
			_open = null;
		if (_window != null && _window.IsShown && (_field != null || _marker != null))
			_window.Close();
		if (_field != null)
			UnityEngine.Object.Destroy(_field.gameObject);
		if (_marker != null)
			UnityEngine.Object.Destroy(_marker);
	}

	private static TaldatiaDialogWindow Begin(Action dismissed, ManualLogSource logger, out Transform content)
	{
		content = null;
		if (!TaldatiaGame.IsInGame)
			return null;
		_open?.Dispose();
		UIDialogWindow window = LazyUI.GetWindow<UIDialogWindow>();
		Transform body = window == null ? null : window.transform.Find("GenericWIndowLayout/Content");
		if (window == null || body == null || window.IsShown)
			return null;
		content = body;
		_open = new TaldatiaDialogWindow(window, dismissed, logger);
		return _open;
	}

	private void Show(UIDialogWindowData data, Transform content = null)
	{
		_window.Open(data);
		if (content == null)
			return;
		_marker = new GameObject("TaldatiaDialogMarker", typeof(RectTransform), typeof(LayoutElement));
		_marker.transform.SetParent(content, false);
		// A fresh RectTransform starts at the corner with an anchored position of zero, so it
		// sits on top of whatever the layout places first until the layout leaves it alone.
		_marker.GetComponent<LayoutElement>().ignoreLayout = true;
		// The marker's guard closes the dialog when the window is taken down underneath it.
		_marker.AddComponent<Guard>().Set(Dismiss);
	}

	private void Save(Action<string> onSave)
	{
		string value = _field.text;
		Answer(() => onSave(value));
	}

	private void Answer(Action handler)
	{
		if (_closed)
			return;
		Dispose();
		TaldatiaSafe.Run(handler, _logger, "TaldatiaPluginUI.TaldatiaDialogWindow|The answer handler");
	}

	private void Dismiss()
	{
		if (_closed)
			return;
		Dispose();
		if (_dismissed != null)
			TaldatiaSafe.Run(_dismissed, _logger, "TaldatiaPluginUI.TaldatiaDialogWindow|The dismiss handler");
	}

	/// <summary>
	/// Closes the dialog when its object is turned off, which is the window being taken down
	/// underneath it, or when escape is pressed. While the field holds the focus the game's
	/// input is switched off, so typing does not move the player, and it is put back as it was
	/// when the focus goes.
	/// </summary>
	private sealed class Guard : MonoBehaviour
	{
		private Action _close;
		private bool _started;
		private bool _suspended;
		private bool _wasActive;

		public void Set(Action close) => _close = close;

		private void LateUpdate()
		{
			TMP_InputField field = GetComponent<TMP_InputField>();
			if (field == null)
				return;
			// The field takes the focus once, on its first frame.
			if (!_started)
			{
				_started = true;
				// With a controller in use the field is left without the focus.
				if (!LazyInput.IsGamepadActive)
				{
					field.Select();
					field.ActivateInputField();
					field.caretPosition = field.text.Length;
				}
			}
			bool focused = field.isFocused;
			if (focused && !_suspended)
			{
				_wasActive = LazyInput.IsInputActive();
				LazyInput.SetInputActivity(false);
				_suspended = true;
			}
			else if (!focused && _suspended)
				Restore();
			if (Input.GetKeyDown(KeyCode.Escape))
				_close?.Invoke();
		}

		private void OnDisable()
		{
			_close?.Invoke();
			Restore();
		}

		private void OnDestroy()
		{
			Restore();
		}

		private void Restore()
		{
			if (!_suspended)
				return;
			LazyInput.SetInputActivity(_wasActive);
			_suspended = false;
		}
	}
}
