/*
 * Shows a bonus count label and hides itself again after a fixed delay each time it is shown.
 */
using Assets.Scripts.Services;

using TMPro;

using UnityEngine;

namespace Assets.Scripts.UI.Components
{
    public sealed class PiggyBankBonus : DisplayableComponent
    {
        [SerializeField]
        private float _displayTime;

        [SerializeField]
        private TextMeshProUGUI _bonusCountLabel;

        private System.Collections.IEnumerator _hideCoroutine;

        /// <summary>
        /// This property is write-only. Setting it only updates the label text.
        /// </summary>
        public int Bonus
        {
            set { _bonusCountLabel.text = value.ToString(); }
        }

        public override void Show()
        {
            base.Show();

            // The coroutine field is passed by ref, so AfterSeconds can read and overwrite the
            // stored coroutine when the bonus is shown again.
            CoroutinesHolder.AfterSeconds(ref _hideCoroutine, _displayTime, () => Hide());
        }
    }
}
