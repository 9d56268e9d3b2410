/*
 * Lists the speeds in EsSerialPort.BaudRates for selection and selects a given speed, falling back
 * to the first entry when that speed is not listed.
 */
using System.ComponentModel;
using PelroLia.Interfaces;

namespace PelroLia.ViewModels
{
    public class BaudRateSelectorViewModel : ListSelectorViewModelBase<int>
    {
        public BaudRateSelectorViewModel(ISynchronizeInvoke sync) : base(sync)
        {
        }

        protected override void FillItems()
        {
            foreach (var speed in EsSerialPort.BaudRates)
            {
                List.Add(speed);
            }
        }

        public void SetBaudRate(int speed)
        {
            int index = List.IndexOf(speed);
            SelectedIndex = index > -1 ? index : 0;
        }
    }
}
