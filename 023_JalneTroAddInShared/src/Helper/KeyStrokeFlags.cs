namespace JalneTro.AddIn.Shared.Helper
{
    /// <summary>
    /// Decoded keystroke flags from a keyboard hook lParam, bits 29 to 31.
    /// </summary>
    public struct KeyStrokeFlags
    {
        public bool ContextCode; // bit 29 "The context code. The value is 1 if the ALT key is down while the key is pressed; it is 0 if the WM_KEYDOWN message is posted to the active window hni the key is up"
        public bool PreviousState; // bit 30 "The previous key state. The value is 1 if the key is down before the message is sent, or it is 0 if the key is up."
        public bool TransitionState; // bit 31 "The transition state. The value is 1 if the key is being pressed and 0 if the key is being released. For WM_KEYUP and WM_SYSKEYUP messages, the value is always 1."



        /// <summary>
        /// A true initial press has both bits 0. Auto-repeat has previous state 1, so it counts
        /// neither as down nor as up.
        /// </summary>
        public bool IsKeyDown()
        {
            return !PreviousState && !TransitionState;
        }

        /// <summary>
        /// A release has both bits 1.
        /// </summary>
        public bool IsKeyUp()
        {
            return PreviousState && TransitionState;
        }

        /// <summary>
        /// True for an initial press or a release, and false for auto-repeat.
        /// </summary>
        public bool IsKeyPress()
        {
            return this.PreviousState == this.TransitionState;
        }
    }
}
