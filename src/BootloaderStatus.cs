/*
 * Global state of the bootloader UI, held as bit flags in one static BootloaderStatusType value.
 * Each Boolean property reads or toggles one flag through GetValue and SetValue, and any change
 * that takes effect raises StatusChanged with a null sender. UpdateStatus applies several flags at
 * once and raises one notification. Because everything is static, all callers share the same flags
 * and the same subscribers.
 */
using System;

namespace PelroLia
{
    public static class BootloaderStatus
    {
        private static BootloaderStatusType _status;

        public static event EventHandler StatusChanged;

        public static BootloaderStatusType Status
        {
            get { return _status; }

            // The equality guard means that assigning a value already held raises no event, so
            // setting a flag that is already in place is silent.
            set
            {
                if (_status == value)
                {
                    return;
                }
                _status = value;
                OnStatusChanged();
            }
        }

        private static void OnStatusChanged()
        {
            // Sender is null because the class is static; handlers read the properties back to
            // learn what changed.
            StatusChanged?.Invoke(null, EventArgs.Empty);
        }

        public static Boolean Wait
        {
            get { return GetValue(BootloaderStatusType.Wait); }

            set { SetValue(BootloaderStatusType.Wait, value); }
        }

        public static Boolean Connected
        {
            get { return GetValue(BootloaderStatusType.Connected); }

            set { SetValue(BootloaderStatusType.Connected, value); }
        }

        public static Boolean Cancel
        {
            get { return GetValue(BootloaderStatusType.Cancel); }

            set { SetValue(BootloaderStatusType.Cancel, value); }
        }

        public static Boolean CanResetCfg
        {
            get { return GetValue(BootloaderStatusType.CanResetCfg); }

            set { SetValue(BootloaderStatusType.CanResetCfg, value); }
        }

        public static Boolean EnableButtons
        {
            get { return GetValue(BootloaderStatusType.EnableButtons); }

            set { SetValue(BootloaderStatusType.EnableButtons, value); }
        }

        public static Boolean ProgressVisible
        {
            get { return GetValue(BootloaderStatusType.ProgressVisible); }

            set { SetValue(BootloaderStatusType.ProgressVisible, value); }
        }

        public static Boolean CancelEnabled
        {
            get { return GetValue(BootloaderStatusType.CancelEnabled); }

            set { SetValue(BootloaderStatusType.CancelEnabled, value); }
        }

        public static Boolean Reset
        {
            get { return GetValue(BootloaderStatusType.Reset); }

            set { SetValue(BootloaderStatusType.Reset, value); }
        }

        public static Boolean SetSerialEnabled
        {
            get { return GetValue(BootloaderStatusType.SetSerialEnabled); }

            set { SetValue(BootloaderStatusType.SetSerialEnabled, value); }
        }

        /// <summary>
        /// HasFlag is true only when every bit of type is set in the current status.
        /// </summary>
        private static Boolean GetValue(BootloaderStatusType type)
        {
            return _status.HasFlag(type);
        }

        /// <summary>
        /// Goes through Status rather than _status so that the change check and the event apply.
        /// For example, with Wait|Connected set, Wait = false leaves Connected and raises
        /// StatusChanged once.
        /// </summary>
        private static void SetValue(BootloaderStatusType type, Boolean value)
        {
            if (value)
            {
                Status |= type;
            }
            else
            {
                Status &= ~type;
            }
        }

        /// <summary>
        /// Adds before it removes, so a flag named in both arguments ends up cleared. Unlike the
        /// setter, this writes the field directly and raises StatusChanged even when nothing
        /// changed.
        /// </summary>
        public static void UpdateStatus(BootloaderStatusType add = BootloaderStatusType.None,
            BootloaderStatusType remove = BootloaderStatusType.None)
        {
            _status |= add;
            _status &= ~remove;
            OnStatusChanged();
        }
    }
}
