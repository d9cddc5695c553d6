using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    // Selects its field on Start, activates it and puts the caret at the end of its text.
    internal sealed class TaldatiaFocusOnStart : MonoBehaviour
    {
        public TMP_InputField Field { get; set; }

        private void Start()
        {
            if (Field == null)
            {
                return;
            }
            // Selecting first and then activating gives the field both selection and keyboard
            // focus; the caret is set last so it lands after any text.
            Field.Select();
            Field.ActivateInputField();
            Field.caretPosition = Field.text.Length;
        }
    }
}
