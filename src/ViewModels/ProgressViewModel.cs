/*
 * Reports progress as a whole number and is hidden until shown.
 */
using System;
using System.ComponentModel;

namespace PelroLia.ViewModels
{
    public class ProgressViewModel : IsEnabledViewModelBase, IProgress
    {
        private int _progressValue;

        public int ProgressValue
        {
            get => _progressValue;
            private set
            {
                // Notifies on every set, even of the same value.
                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue), false);
            }
        }

        public ProgressViewModel(ISynchronizeInvoke sync) : base(sync)
        {
            IsVisible = false;
        }

        public void Reset()
        {
            ProgressValue = 0;
        }

        public void Set(double value)
        {
            // Convert.ToInt32 rounds halves to even, so 42.5 gives 42 and 43.5 gives 44; values
            // outside the int range throw.
            ProgressValue = Convert.ToInt32(value);
        }
    }
}
