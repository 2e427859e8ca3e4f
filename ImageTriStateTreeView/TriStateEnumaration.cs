namespace Prilelix.BIPortal.UserAdmin.Controls.ImageTriStateTreeView
{
    public enum CheckBoxState
    {
        /// <summary>
        /// Zero default for an unset value; the other states follow as 1, 2 and 3.
        /// </summary>
        None = 0,
        Unchecked,//checked = false
        Checked,//checked = true
        Indeterminate//checked = null
    }
    
}
