/*
 * Edits an unsigned integer. Text that uint.Parse rejects, such as negative, non-numeric or
 * too-large input, leaves the value unchanged, skips the callback and restores the previous
 * number.
 */
namespace WinGraph
{
    public class PosistiveNumberBox : CustomInputBox
    {
        private uint value = 0;

        public uint Value
        {
            get
            {
                return value;
            }
        }

        protected override void UpdateText()
        {
            this.Text = value.ToString();
        }

        protected override void UpdateData(object sender)
        {
            PosistiveNumberBox box = sender as PosistiveNumberBox;
            if(box != null)
            {
                try
                {              
                    value = uint.Parse(box.Text);

                    if(cb != null)
                    {
                        cb();
                    }
                }catch
                {
                }
                UpdateText();
            }
        }

        public void Init(uint value, DataChangedCallbackType callback)
        {
            this.cb = callback;
            // Stores the value and refreshes the text without invoking the callback.
            this.value = value;
            UpdateText();
        }
    }
}
