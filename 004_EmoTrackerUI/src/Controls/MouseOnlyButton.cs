/*
 * Button and ToggleButton variants that only the mouse can operate: each leaves the tab order and
 * refuses focus when initialized, and marks every key event handled at the tunnelling preview
 * stage, so no key press reaches the button's own keyboard handling.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace EmoTracker.UI.Controls
{
    public class MouseOnlyButton : Button
    {
        protected override void OnInitialized(EventArgs e)
        {
            IsTabStop = false;
            Focusable = false;

            base.OnInitialized(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
        }
    }

    public class MouseOnlyToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        protected override void OnInitialized(EventArgs e)
        {
            IsTabStop = false;
            Focusable = false;

            base.OnInitialized(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
