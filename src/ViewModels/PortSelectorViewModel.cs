/*
 * Lists the serial port names found by SerialPortDetector, rescanning on each update, and selects
 * a port by name.
 */
using System.ComponentModel;
using PelroLia.Interfaces;
using System.Linq;

namespace PelroLia.ViewModels
{
    public class PortSelectorViewModel : ListSelectorViewModelBase<string>
    {
        public PortSelectorViewModel(ISynchronizeInvoke sync) : base(sync)
        {
        }

        protected override void FillItems()
        {
            SerialPortDetector.UpdatePortNames();
            foreach (var name in SerialPortDetector.PortNames)
            {
                List.Add(name);
            }
        }

        public override void Update()
        {
            // The index, not the name, is kept across a rescan, so it may point at a different
            // port if the list changed; an index out of range becomes 0.
            int lastIndex = SelectedIndex;
            base.Update();
            SelectedIndex = lastIndex >= 0 && lastIndex < Count ? lastIndex : 0;
        }

        public void SetPort(string portName)
        {
            // A null name is matched as empty, and no match selects index 0.
            string port = List.FirstOrDefault(x => x.Equals(portName ?? ""));
            int index = List.IndexOf(port);
            SelectedIndex = index > -1 ? index : 0;
        }
    }
}
