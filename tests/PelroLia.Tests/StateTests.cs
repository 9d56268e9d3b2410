/*
 * Sets settings on the shared State, saves it, loads it back and checks that values, nested
 * dictionaries and the server list survive the round trip. It is in the program collection, so the
 * fixture has run Main first.
 */
using System.Collections.Generic;
using Xunit;

namespace PelroLia.Tests
{
    [Collection("program")]
    public class StateTests
    {
        [Fact]
        public void SettingsSurviveSaveAndLoad()
        {
            var state = State.Current;
            state.Lang = Language.En;
            state.SkipVerify = true;
            state.ViewId = 2;
            state.FirmwaresServer = "http://127.0.0.1:8000";
            state.DevInGroupId = new Dictionary<string, int> { ["ENMV"] = 3 };
            state.DevicesState = new Dictionary<uint, DevState>
            {
                [0x405DFF00] = new DevState { MetersList = "a.mhx\r\nb.mhx", MeterId = 1, InterfaceId = 2, ComPortBaudRate = 9600 }
            };

            State.Save();
            var loaded = State.Load();

            Assert.Equal(Language.En, loaded.Lang);
            Assert.True(loaded.SkipVerify);
            Assert.Equal(2, loaded.ViewId);
            Assert.Equal(3, loaded.DevInGroupId["ENMV"]);
            Assert.Equal("a.mhx\r\nb.mhx", loaded.DevicesState[0x405DFF00].MetersList);
            Assert.Equal(9600, loaded.DevicesState[0x405DFF00].ComPortBaudRate);
            // The saved server must appear in the loaded list, and its name drops the scheme.
            Assert.Contains(loaded.FirmwaresServer, loaded.FirmwaresServerList);
            Assert.Equal("127.0.0.1:8000", State.GetFirmwareServerName());
        }
    }
}
