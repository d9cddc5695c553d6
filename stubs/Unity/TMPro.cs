// Stand-in for TextMeshPro (TMPro) and the UnityEngine.TextCore glyph types: text components
// that hold their text and settings, measure it with a plain estimate (each character half the
// font size wide, lines at the font's line height), and an input field that holds its text and
// fires its events. No font is rasterised and nothing is drawn.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.TextCore;
using UnityEngine.UI;

namespace UnityEngine.TextCore
{
    /// <summary>A font face's metrics.</summary>
    public struct FaceInfo
    {
        public float pointSize { get; set; }
        public float lineHeight { get; set; }
    }

    /// <summary>A glyph's rectangle in its font atlas, in pixels.</summary>
    public struct GlyphRect
    {
        public GlyphRect(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public int x { get; set; }
        public int y { get; set; }
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>A glyph of a font: its index and where it sits in the atlas.</summary>
    public class Glyph
    {
        public uint index { get; set; }
        public GlyphRect glyphRect { get; set; }
    }
}

namespace TMPro
{
    /// <summary>Horizontal and vertical alignment; the low byte is horizontal, the rest vertical.</summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Left = 513,
        Center = 514,
        Right = 516,
        BaselineLeft = 2049,
        MidlineLeft = 4097,
    }

    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
    }

    public enum TextWrappingModes
    {
        NoWrap = 0,
        Normal = 1,
    }

    public enum TMP_TextElementType
    {
        Character = 0,
    }

    /// <summary>A font for text components. Only its face metrics are known here.</summary>
    public class TMP_FontAsset : Object
    {
        /// <summary>The font a new text component starts with: line height 1.2 times the point size.</summary>
        internal static readonly TMP_FontAsset Default = new TMP_FontAsset
        {
            name = "Default",
            faceInfo = new FaceInfo { pointSize = 100f, lineHeight = 120f },
        };

        public FaceInfo faceInfo { get; set; }

        /// <summary>Fonts are not rasterised here, so there is no atlas.</summary>
        public Texture2D atlasTexture => null;
    }

    /// <summary>A character or sprite a text is made of.</summary>
    public class TMP_TextElement
    {
        public Glyph glyph { get; set; }
    }

    /// <summary>Where one character of a laid-out text sits, in the text's local space.</summary>
    public struct TMP_CharacterInfo
    {
        public TMP_TextElementType elementType;
        /// <summary>Null here: the stand-in's fonts have no glyph table.</summary>
        public TMP_TextElement textElement;
        public TMP_FontAsset fontAsset;
        public float origin;
        public Vector3 bottomLeft;
        public Vector3 bottomRight;
    }

    /// <summary>The result of laying a text out: one entry per character.</summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    /// <summary>Base of the text components: the text, its look and a plain measure of its size.</summary>
    public abstract class TMP_Text : Graphic
    {
        // An average glyph is taken as half the font size wide.
        private const float _charWidthPerSize = 0.5f;
        private static readonly Regex _tags = new Regex("<[^<>]*>");

        private string _text = string.Empty;

        /// <summary>Whether markup tags are read as markup (set by an input field's richText).</summary>
        internal bool RichText = true;

        public virtual string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        public TMP_FontAsset font { get; set; } = TMP_FontAsset.Default;
        public float fontSize { get; set; } = 36f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; } = TextOverflowModes.Overflow;
        public bool enableAutoSizing { get; set; }
        public bool parseCtrlCharacters { get; set; } = true;

        /// <summary>Space kept inside the rect: left, top, right, bottom.</summary>
        public Vector4 margin { get; set; }

        /// <summary>The last layout, made by <see cref="ForceMeshUpdate"/>.</summary>
        public TMP_TextInfo textInfo { get; } = new TMP_TextInfo();

        /// <summary>The width of the text on one line per line break, plus the side margins.</summary>
        public virtual float preferredWidth => MeasureWidth(Shown(_text));

        /// <summary>The height of the text wrapped at the rect's width (when it wraps), plus the top and bottom margins.</summary>
        public virtual float preferredHeight => MeasureHeight(Shown(_text), WrapWidth);

        /// <summary>The size <paramref name="text"/> would take, unwrapped.</summary>
        public Vector2 GetPreferredValues(string text)
        {
            string shown = Shown(text ?? string.Empty);
            return new Vector2(MeasureWidth(shown), MeasureHeight(shown, float.PositiveInfinity));
        }

        /// <summary>Lays the text out now and fills <see cref="textInfo"/>.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            string shown = Shown(_text);
            float charWidth = CharWidth;
            float lineHeight = LineHeight;
            Rect area = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
            float left = area.xMin + margin.x;
            float available = area.width - margin.x - margin.z;
            int horizontal = (int)alignment & 0xFF;

            var characters = new List<TMP_CharacterInfo>();
            List<string> lines = Lines(shown, WrapWidth);
            for (int line = 0; line < lines.Count; line++)
            {
                float lineWidth = lines[line].Length * charWidth;
                float shift = horizontal == 2 ? (available - lineWidth) / 2f : horizontal == 4 ? available - lineWidth : 0f;
                float baseline = area.yMax - margin.y - (line + 1) * lineHeight;
                for (int i = 0; i < lines[line].Length; i++)
                {
                    float x = left + shift + i * charWidth;
                    characters.Add(new TMP_CharacterInfo
                    {
                        elementType = TMP_TextElementType.Character,
                        fontAsset = font,
                        origin = x,
                        bottomLeft = new Vector3(x, baseline, 0f),
                        bottomRight = new Vector3(x + charWidth, baseline, 0f),
                    });
                }
            }

            textInfo.characterCount = characters.Count;
            textInfo.characterInfo = characters.ToArray();
        }

        private float CharWidth => fontSize * _charWidthPerSize;

        private float LineHeight
        {
            get
            {
                FaceInfo face = font != null ? font.faceInfo : TMP_FontAsset.Default.faceInfo;
                return face.pointSize > 0f ? face.lineHeight * fontSize / face.pointSize : fontSize;
            }
        }

        // The width lines wrap at, or infinity when the text does not wrap or has no width yet.
        private float WrapWidth
        {
            get
            {
                if (textWrappingMode == TextWrappingModes.NoWrap || rectTransform == null) return float.PositiveInfinity;
                float width = rectTransform.rect.width - margin.x - margin.z;
                return width > 0f ? width : float.PositiveInfinity;
            }
        }

        // The text as shown: markup tags removed and, when parsed, \n written out as a line break.
        private string Shown(string value)
        {
            if (RichText) value = _tags.Replace(value, string.Empty);
            if (parseCtrlCharacters) value = value.Replace("\\n", "\n");
            return value;
        }

        private float MeasureWidth(string shown)
        {
            if (shown.Length == 0) return 0f;
            int longest = 0;
            foreach (string line in shown.Split('\n')) longest = Mathf.Max(longest, line.Length);
            return longest * CharWidth + margin.x + margin.z;
        }

        private float MeasureHeight(string shown, float wrapWidth)
        {
            if (shown.Length == 0) return 0f;
            return Lines(shown, wrapWidth).Count * LineHeight + margin.y + margin.w;
        }

        // Splits at line breaks, then fills each line word by word up to the wrap width.
        private List<string> Lines(string shown, float wrapWidth)
        {
            var lines = new List<string>();
            if (shown.Length == 0) return lines;
            int perLine = float.IsPositiveInfinity(wrapWidth) ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt(wrapWidth / CharWidth));
            foreach (string hard in shown.Split('\n'))
            {
                var current = new StringBuilder();
                foreach (string word in hard.Split(' '))
                {
                    if (current.Length > 0 && current.Length + 1 + word.Length > perLine)
                    {
                        lines.Add(current.ToString());
                        current.Clear();
                    }
                    if (current.Length > 0) current.Append(' ');
                    current.Append(word);
                }
                lines.Add(current.ToString());
            }
            return lines;
        }
    }

    /// <summary>A text component on a canvas; as a layout element it asks for its text's size.</summary>
    public class TextMeshProUGUI : TMP_Text, ILayoutElement
    {
        public virtual float minWidth => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => 0f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;

        public virtual void CalculateLayoutInputHorizontal() { }

        public virtual void CalculateLayoutInputVertical() { }
    }

    /// <summary>
    /// A one-line text entry. It holds its text and shows it in its text component; selecting it
    /// through the event system focuses it. Keyboard typing is not modelled: text arrives through
    /// <see cref="text"/> and <see cref="SetTextWithoutNotify"/>.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            IntegerNumber = 2,
            DecimalNumber = 3,
        }

        public enum LineType
        {
            SingleLine = 0,
        }

        private string _text = string.Empty;
        private string _originalText = string.Empty;
        private int _caretPosition;
        private bool _richText = true;
        private TMP_Text _textComponent;
        private Graphic _placeholder;

        // Seconds between two clicks that count as a double click (read by name by the plug-ins).
        private float m_DoubleClickDelay = 0.5f;

        public TMP_Text textComponent
        {
            get => _textComponent;
            set
            {
                _textComponent = value;
                if (value != null) value.RichText = _richText;
                UpdateLabel();
            }
        }

        public RectTransform textViewport { get; set; }

        /// <summary>Shown only while the text is empty.</summary>
        public Graphic placeholder
        {
            get => _placeholder;
            set
            {
                _placeholder = value;
                UpdateLabel();
            }
        }

        public LineType lineType { get; set; } = LineType.SingleLine;
        public ContentType contentType { get; set; } = ContentType.Standard;

        /// <summary>The most characters the text may hold; 0 is no limit.</summary>
        public int characterLimit { get; set; }

        public bool richText
        {
            get => _richText;
            set
            {
                _richText = value;
                if (_textComponent != null) _textComponent.RichText = value;
            }
        }

        public Color caretColor { get; set; } = new Color(50f / 255f, 50f / 255f, 50f / 255f);
        public bool customCaretColor { get; set; }
        public int caretWidth { get; set; } = 1;
        public bool onFocusSelectAll { get; set; } = true;
        public bool restoreOriginalTextOnEscape { get; set; } = true;

        /// <summary>Whether the last edit was cancelled (with Escape, which is not modelled here).</summary>
        public bool wasCanceled { get; private set; }

        /// <summary>Whether the field is taking input.</summary>
        public bool isFocused { get; private set; }

        public int caretPosition
        {
            get => _caretPosition;
            set => _caretPosition = Mathf.Clamp(value, 0, _text.Length);
        }

        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onSubmit { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onSelect { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onDeselect { get; set; } = new UnityEvent<string>();

        /// <summary>The text; setting it fires onValueChanged when it changes.</summary>
        public string text
        {
            get => _text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        /// <summary>Starts taking input, remembering the text to go back to on a cancel.</summary>
        public void ActivateInputField()
        {
            if (isFocused) return;
            isFocused = true;
            wasCanceled = false;
            _originalText = _text;
        }

        /// <summary>Stops taking input and fires onEndEdit.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            if (wasCanceled && restoreOriginalTextOnEscape) SetText(_originalText, true);
            onEndEdit.Invoke(_text);
        }

        internal override void Selected()
        {
            onSelect.Invoke(_text);
            // A listener may already have moved the selection away.
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) ActivateInputField();
        }

        internal override void Deselected()
        {
            DeactivateInputField();
            onDeselect.Invoke(_text);
        }

        private void SetText(string value, bool sendCallback)
        {
            string accepted = Accept(value ?? string.Empty);
            if (accepted == _text) return;
            _text = accepted;
            _caretPosition = Mathf.Min(_caretPosition, _text.Length);
            UpdateLabel();
            if (sendCallback) onValueChanged.Invoke(_text);
        }

        // Keeps what the line type, content type and character limit allow.
        private string Accept(string value)
        {
            if (lineType == LineType.SingleLine) value = value.Replace("\n", string.Empty).Replace("\r", string.Empty);
            if (contentType == ContentType.IntegerNumber || contentType == ContentType.DecimalNumber)
            {
                var kept = new StringBuilder();
                bool point = false;
                foreach (char c in value)
                {
                    bool keep = char.IsDigit(c)
                                || c == '-' && kept.Length == 0
                                || contentType == ContentType.DecimalNumber && (c == '.' || c == ',') && !point;
                    if (!keep) continue;
                    if (c == '.' || c == ',') point = true;
                    kept.Append(c);
                }
                value = kept.ToString();
            }
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            return value;
        }

        private void UpdateLabel()
        {
            if (_textComponent != null) _textComponent.text = _text;
            if (_placeholder != null) _placeholder.enabled = _text.Length == 0;
        }
    }
}
