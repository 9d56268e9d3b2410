// Stand-in for the devices PelroLia updates (a device cannot be had here). It plays one or more
// devices given on the command line and answers the LAN configuration protocol of
// src/Interfaces/Network.cs on UDP 4553, and the bootloader protocol on UDP 4554 and on the COM
// and USB links of Links.cs. Each device's state is kept in a folder of --state.
//
//   dotnet device-standin.dll --state DIR --device "name=A,id=0x2050E12F,serial=1001,mac=02:00:00:00:00:01,
//       ip=10.77.0.10,mask=255.255.255.0,gw=10.77.0.1,netbios=ENIP,password=123,size=512,protect=64"
//       [--device ...]
// Further keys: idcom, idhash, links (eth|com|usb), pid, shift (address bytes), pad (READ data
// offset), secure (1: CONNECT carries the password), address (COM bus address), com (n of COMn),
// dhcp, mute (1: a live COM port that answers nothing).
//
// It prints "ready" once it listens, and runs until it is killed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DeviceStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            var state = Path.Combine(Path.GetTempPath(), "pelrolia-devices");
            var specs = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--state") state = args[i + 1];
                else if (args[i] == "--device") specs.Add(args[i + 1]);
                else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
            }
            var devices = specs.ConvertAll(x => SimDevice.Parse(x, state));
            var es = new EsServer(devices);
            new Thread(es.Run) { IsBackground = true }.Start();
            new Thread(new BootServer(devices).Run) { IsBackground = true }.Start();
            Links.Start(devices);
            Console.WriteLine("ready");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
