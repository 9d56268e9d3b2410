using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading;

using PelroLia.Devices;

namespace PelroLia.Interfaces
{
	/// <summary>
	/// Provides methods to discover and configure physical devices over LAN.
	/// </summary>
	/// <seealso cref="NetworkDevice"/>
	/// <seealso cref="MacAddress"/>
	/// <remarks>
	/// Devices, returned by the methods in this clas, contain MacAddress property, which can be
	/// passed to SetIP method to limit command dispatching to this specific device only.
	/// </remarks>
	/// <example>
	/// This example shows how to obtain a list of all devices that belong to a LAN interface.
	/// Then the list is filtered in order to leave only those with specific hardware ID.
	/// The first element of this list is used to change IP settings of the device.
	/// <code>
	/// NetworkInterface ni = Network.AvailableInterfaces.First();
	/// NetworkDevice[] all = Network.GetCachedOrDiscover(ni);
	/// NetworkDevice found = (from x in all where x.Id == 0x14FAB62B select x).First();
	/// Network.SetIP(ni, found.MacAddress, new NetworkDevice
	/// {
	/// 	Id = found.Id,
	/// 	IPAddress = IPAddress.Parse("192.168.1.2"),
	/// 	SubnetMask = IPAddress.Parse("255.255.255.0"),
	/// 	Gateway = IPAddress.Parse("192.168.1.254"),
	/// 	DhcpEnabled = true,
	/// 	UseDefaultNetbiosName = false,
	/// 	NetbiosName = "MyDevice",
	/// }, "password", Encoding.ASCII);
	/// </code>
	/// </example>
	public static class Network
	{
		// Local class variables
		private static readonly IPEndPoint _broadcastEndPoint = new IPEndPoint(IPAddress.Broadcast, ServerPort);
		/// <summary>
		/// Guards the device cache, the per-interface cache and the silent flag; all discovery and
		/// cache reads take it, and it is re-entrant so WaitRearrival can call Discover while
		/// holding it.
		/// </summary>
		private static readonly object _syncRoot = new object();
		/// <summary>
		/// Serializes Reset calls so only one auth-key and reset exchange runs at a time; it is
		/// taken before _syncRoot, which GetCachedOrDiscover takes inside it.
		/// </summary>
		private static readonly object _syncReset = new object();
		private static readonly Dictionary<string, NetworkDevice[]> _cacheByInterface = new Dictionary<string, NetworkDevice[]>();
		/// <summary>
		/// Device IDs listed here get the signed SetIP command with an auth key instead of the
		/// plain command that carries the password in clear.
		/// </summary>
		private static readonly HashSet<uint> _secureDevices = new HashSet<uint>
		{
			0x45530101,
			0x32F4E33C,
		};
		/// <summary>
		/// While true, Discover does not raise CacheUpdated; WaitRearrival sets it so repeated
		/// polling fires the event only once at the end.
		/// </summary>
		private static bool _silent;
		/// <summary>
		/// Null until the first Discover; GetCachedOrDiscover treats null as "not discovered yet",
		/// while an empty array counts as a valid cached result.
		/// </summary>
		private static NetworkDevice[] _cache;

		// Constants
		/// <summary>
		/// UDP port used for network operations.
		/// </summary>
		private const int ServerPort = 4553;
		/// <summary>
		/// Every packet starts with these two bytes, followed by a little-endian 16-bit total
		/// length, the version byte and the command byte at index 5.
		/// </summary>
		private const byte ProtocolHigh = 0x45;
		private const byte ProtocolLow = 0x53;
		private const byte ProtocolVersion = 0x01;
		/// <summary>
		/// A request command code of zero marks a broadcast that expects replies from many devices;
		/// any other command stops listening after the first valid reply.
		/// </summary>
		private const byte Request = 0x00;
		private const byte DiscoverCommand = 0x00;
		private const byte SetIPCommand = 0x01;
		private const byte GetAuthKeyCommand = 0x02;
		private const byte SetIPSecureCommand = 0x03;
		private const byte ResetCommand = 0x04;

		/// <summary>
		/// Occurs when cached device list is modified, including after device discovery.
		/// </summary>
		public static event EventHandler CacheUpdated;

		/// <summary>
		/// Checks whether any LAN interfaces are up and running.
		/// </summary>
		/// <remarks>
		/// This property checks the interfaces only and does not depend on discovered devices.
		/// If you need devices, explicitly call <see cref="Discover(int, int)"/> and check the length
		/// of the returned array.
		/// </remarks>
		public static bool Available => NetworkInterface.GetAllNetworkInterfaces().Any(IsAvailable);

		/// <summary>
		/// Network device cache. If device list is empty, populates it first.
		/// </summary>
		/// <param name="responseWaitTime">The response wait time, ms.</param>
		/// <param name="attempts">The number of attempts to discover all devices.</param>
		/// <returns>
		/// An array of available network devices.
		/// </returns>
		public static NetworkDevice[] GetCachedOrDiscover(int responseWaitTime = 50, int attempts = 3)
		{
			lock (_syncRoot)
			{
				// An empty cache array is returned as is and does not trigger rediscovery.
				return _cache ?? Discover(responseWaitTime, attempts);
			}
		}

		/// <summary>
		/// Network device cache. If filtered device list is empty, populates it first.
		/// </summary>
		/// <param name="ni">The network interface.</param>
		/// <param name="responseWaitTime">The response wait time, ms.</param>
		/// <param name="attempts">The number of attempts to discover all devices.</param>
		/// <returns>
		/// An array of available network devices.
		/// </returns>
		public static NetworkDevice[] GetCachedOrDiscover(NetworkInterface ni, int responseWaitTime = 50, int attempts = 3)
		{
			lock (_syncRoot)
			{
				// The key is the interface Id, so a cached empty result for an interface is reused
				// without another broadcast.
				return _cacheByInterface.ContainsKey(ni.Id)
					? _cacheByInterface[ni.Id]
					: Discover(ni, responseWaitTime, attempts);
			}
		}

		/// <summary>
		/// Discover list of connected devices.
		/// Discovery command is sent to all running network interfaces.
		/// </summary>
		/// <param name="responseWaitTime">The response wait time, ms. Should be at least 10.</param>
		/// <param name="attempts">The number of attempts to discover all devices.</param>
		/// <returns>
		/// An array of available network devices.
		/// Resulting array is always the same instance as current state of the device cache.
		/// </returns>
		public static NetworkDevice[] Discover(int responseWaitTime = 50, int attempts = 3)
		{
			if (attempts < 1)
				throw new ArgumentException("Attempt count must be greater than or equal to 1");
			if (responseWaitTime < 10)	// Too low value does not give devices chance to respond
				throw new ArgumentException("Response wait time must be greater than or equal to 10 ms");

			var command = CreateDiscoverCommand();
			lock (_syncRoot)
			{
				// The per-interface cache is rebuilt from scratch, so interfaces that went down
				// drop out of the combined cache.
				_cacheByInterface.Clear();

				foreach (NetworkInterface ni in AvailableInterfaces)
				{
					var responses = SendAndRead(ni, command, responseWaitTime, attempts);
					_cacheByInterface[ni.Id] = GetDevices(responses).ToArray();
				}

				// The combined cache is a new array on every call, so arrays returned earlier are
				// not changed by later discoveries.
				_cache = _cacheByInterface.SelectMany(x => x.Value).ToArray();

				if (!_silent)
					OnCacheUpdated();
				return _cache;
			}
		}

		/// <summary>
		/// Searches a specific interface for devices.
		/// </summary>
		/// <param name="ni">The network interface to search.</param>
		/// <param name="responseWaitTime">The response wait time, ms.</param>
		/// <param name="attempts">The number of attempts to discover all devices.</param>
		/// <returns>
		/// An array of network devices found on the specified interface.
		/// </returns>
		/// <exception cref="ArgumentException">The number of attempts should be greater than or at least one.</exception>
		/// <exception cref="ArgumentException">Response wait time must be greater than or equal to 10 ms.</exception>
		public static NetworkDevice[] Discover(NetworkInterface ni, int responseWaitTime = 50, int attempts = 3)
		{
			if (attempts < 1)
				throw new ArgumentException("Attempt count must be greater than or equal to 1");
			if (responseWaitTime < 10)	// Too low value does not give devices chance to respond
				throw new ArgumentException("Response wait time must be greater than or equal to 10 ms");

			var command = CreateDiscoverCommand();
			lock (_syncRoot)
			{
				var responses = SendAndRead(ni, command, responseWaitTime, attempts);
				var devices = GetDevices(responses).ToArray();
				// Only this interface's entry is replaced; the combined cache is rebuilt from all
				// entries, so other interfaces keep their last results.
				_cacheByInterface[ni.Id] = devices;
				_cache = _cacheByInterface.SelectMany(x => x.Value).ToArray();

				if (!_silent)
					OnCacheUpdated();
				return devices;
			}
		}

		/// <summary>
		/// Change network settings of a specific LAN adapter by hardware ID.
		/// Also sets the password required to change settings at a later time.
		/// </summary>
		/// <param name="ni">The network iterface to use.</param>
		/// <param name="address">The MAC address of device to configure.</param>
		/// <param name="settings">The new device network settings.</param>
		/// <param name="password">The new password.</param>
		/// <param name="encoding">The <see cref="Encoding"/> used to convert password to bytes.</param>
		/// <returns>
		/// <see langword="true"/> if new settings were successfully applied, <see langword="false"/> if old password was used.
		/// Otherwise, exception is thrown.
		/// </returns>
		/// <remarks>
		/// <para>Upon a successful operation, user is advised to perform <see cref="GetCachedOrDiscover(int, int)"/> operation to update device list. Names collision also may occur.</para>
		/// </remarks>
		/// <seealso cref="GetCachedOrDiscover(int, int)"/>
		/// <exception cref="InvalidOperationException">Network device failed to accept new parameters. Most likely reasons are wrong password or connection failure.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="ni"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="settings"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="encoding"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="address"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="password"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentException"><paramref name="password"/> must be between 1 and 32 characters long.</exception>
		/// <exception cref="ArgumentException"><see cref="NetworkDevice.IPAddress"/> property must be specified.</exception>
		/// <exception cref="ArgumentException"><see cref="NetworkDevice.SubnetMask"/> property must be specified.</exception>
		/// <exception cref="ArgumentException"><see cref="NetworkDevice.Gateway"/> property must be specified.</exception>
		/// <exception cref="ArgumentException"><see cref="NetworkDevice.NetbiosName"/> property must be specified.</exception>
		/// <exception cref="ArgumentException"><see cref="NetworkDevice.NetbiosName"/> must be a valid NetBIOS name.</exception>
		public static bool SetIP(NetworkInterface ni, MacAddress address, NetworkDevice settings, string password, Encoding encoding)
		{
			if (ni == null)
				throw new ArgumentNullException("ni");
			if (address == null)
				throw new ArgumentNullException("address");
			if (settings == null)
				throw new ArgumentNullException("settings");
			if (settings.IPAddress == null)
				throw new ArgumentException("NetworkDevice.IPAddress property must be specified");
			if (settings.SubnetMask == null)
				throw new ArgumentException("NetworkDevice.SubnetMask property must be specified");
			if (settings.Gateway == null)
				throw new ArgumentException("NetworkDevice.Gateway property must be specified");
			if (settings.NetbiosName == null)
				throw new ArgumentException("NetworkDevice.NetbiosName property must be specified");
			// Accepts 1 to 15 letters, digits or hyphens with optional trailing spaces, and
			// rejects names made only of digits, such as "1234".
			if (!Regex.IsMatch(settings.NetbiosName, "^[a-zA-Z\\d\\-]{1,15} *$") || Regex.IsMatch(settings.NetbiosName, "^\\d{1,15} *$"))
				throw new ArgumentException("NetworkDevice.NetbiosName must be a valid NetBIOS name");
			if (password == null)
				throw new ArgumentNullException("password");
			// The length is counted in characters; a multi-byte encoding can yield more than 32
			// bytes, which would overrun the 32-byte password field of the plain command.
			if (password.Length < 1 || password.Length > 32)
				throw new ArgumentException("Password must be between 1 and 32 characters long");
			if (encoding == null)
				throw new ArgumentNullException("encoding");

			var passwordBytes = encoding.GetBytes(password);

			// The branch depends on settings.Id, not on the device at the MAC address, so the
			// caller must copy the device's Id into settings.
			if (_secureDevices.Contains(settings.Id))
			{
				return SetIPSecure(ni, address, settings, passwordBytes);
			}
			else
			{
				return SetIP(ni, address, settings, passwordBytes);
			}
		}

		private static bool SetIP(NetworkInterface ni, MacAddress address, NetworkDevice settings, byte[] passwordBytes)
		{
			var command = CreateSetIPCommand(address, settings, passwordBytes);
			// The 10 s wait allows for the device applying its new settings before it replies.
			var response = ExecuteCommand(ni, command, 10000);
			// Check the first four bytes, which represent IP address
			return response.TakeArray(12, 4).SequenceEqual(command.TakeArray(46, 4));
		}

		private static bool SetIPSecure(NetworkInterface ni, MacAddress address, NetworkDevice settings, byte[] passwordBytes)
		{
			var authCommand = CreateGetAuthKeyCommand(address);
			// The reply header is 12 bytes (6 protocol bytes plus the echoed MAC), so the key is
			// whatever follows; anything other than 16 bytes is rejected.
			var authBytes = ExecuteCommand(ni, authCommand, 500).Skip(12).ToArray();
			if (authBytes.Length != 16)
				throw new InvalidOperationException("Failed to get authentication token");

			var command = CreateSetIPSecureCommand(address, settings, passwordBytes, authBytes);
			var response = ExecuteCommand(ni, command, 10000);
			// Check the first four bytes, which represent IP address
			return response.TakeArray(12, 4).SequenceEqual(command.TakeArray(12, 4));
		}

		/// <summary>
		/// Reset selected device and restart in app or bootloader mode.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if device was found and command was transmitted, otherwise <see langword="false"/>.
		/// </returns>
		public static bool Reset(IPAddress addr, uint id, uint serial, byte[] passwordBytes)
		{
			lock (_syncReset)
			{
				foreach (NetworkInterface ni in AvailableInterfaces)
				{
					// Matching is by IP first; the ID and then the serial (when non-zero) are used
					// only to break ties, and with ties still left the first match is taken.
					var matches = from x in GetCachedOrDiscover(ni) where x.IPAddress.Equals(addr) select x;
					if (matches.Count() > 1)
						matches = from x in matches where x.Id == id select x;
					if (matches.Count() > 1 && serial != 0)
						matches = from x in matches where x.SerialNumber == serial select x;

					var device = matches.FirstOrDefault();
					if (device != null)
					{
						var authCommand = CreateGetAuthKeyCommand(device.MacAddress);
						var authBytes = ExecuteCommand(ni, authCommand, 500).Skip(12).ToArray();
						if (authBytes.Length != 16)
							throw new InvalidOperationException("Failed to get authentication token");

						var command = CreateResetSecureCommand(device.MacAddress, passwordBytes, authBytes);
						// A reply of at least 12 bytes, a full header, counts as success; error
						// replies have already thrown inside ExecuteCommand.
						var result = ExecuteCommand(ni, command, 2100);
						return result.Length >= 12;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Waits until the device with the specified MAC address appears on the interface again.
		/// </summary>
		/// <param name="ni">The network interface to search.</param>
		/// <param name="address">The MAC address of the device.</param>
		/// <param name="timeout">The maximum wait time, ms.</param>
		/// <returns><see langword="true"/> if the device was found before the timeout, otherwise <see langword="false"/>.</returns>
		public static bool WaitRearrival(NetworkInterface ni, MacAddress address, int timeout = 15000)
		{
			if (ni == null)
				throw new ArgumentNullException("ni");
			if (address == null)
				throw new ArgumentNullException("address");

			var beginTicks = DateTime.Now;
			lock (_syncRoot)
			{
				_silent = true;
				// Each pass takes at least one 50 ms attempt plus a 1 s sleep, so with the 15 s
				// default there are roughly 14 polls.
				while (DateTime.Now.Subtract(beginTicks).TotalMilliseconds < timeout)
				{
					// With attempts set to 1 each poll sends a single broadcast; _silent stops
					// every poll from raising CacheUpdated.
					var found = Discover(ni, attempts: 1).Any(x => x.MacAddress.Equals(address));
					if (found)
					{
						_silent = false;
						OnCacheUpdated();
						return true;
					}
					else
					{
						Thread.Sleep(1000);
					}
				}
				// The event is raised even on timeout, because the silent polls may have changed
				// the cache for this interface.
				_silent = false;
				OnCacheUpdated();
			}
			return false;
		}

		/// <summary>
		/// Sends a command over the specified interface and checks the first response.
		/// </summary>
		/// <param name="ni">The interface to use.</param>
		/// <param name="command">The command to send.</param>
		/// <param name="responseWaitTime">The response wait time, ms.</param>
		/// <returns>The device response.</returns>
		private static byte[] ExecuteCommand(NetworkInterface ni, byte[] command, int responseWaitTime)
		{
			var responses = SendAndRead(ni, command, responseWaitTime, attempts: 1);
			var response = responses.FirstOrDefault();
			if (response == null)
				throw new TimeoutException("Command timed out");
			// A set high bit marks an error reply: 0x81 carries an error code at offset 12, 0x82
			// means a wrong password; other high-bit replies are returned unchanged.
			if (response[5] == (0x80 | 0x01))
				throw new InvalidOperationException(String.Format("Command failed, error code 0x{0:X2}", response[12]));
			if (response[5] == (0x80 | 0x02))
				throw new PasswordException("Invalid password");
			return response;
		}

		/// <summary>
		/// Broadcasts the specified command over the interface and collects responses.
		/// </summary>
		/// <param name="ni">The interface to use.</param>
		/// <param name="command">The command to send.</param>
		/// <param name="responseWaitTime">The response wait time, ms.</param>
		/// <param name="attempts">The number of attempts to discover all devices.</param>
		private static List<byte[]> SendAndRead(NetworkInterface ni, byte[] command, int responseWaitTime, int attempts)
		{
			// Only the first IPv4 unicast address is used as the source; an interface without one
			// gives an empty list, which Discover caches as "no devices".
			var ipAddress = (from y in ni.GetIPProperties().UnicastAddresses select y.Address).Where
				(y => y.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault();
			if(ipAddress == null)
			{
				return new List<byte[]>(0);
			}

			using (var client = new UdpClient())
			using (var state = new NetworkReceiveState(client, command))
			{
				try
				{
					client.EnableBroadcast = true;
					// Binding to the interface address makes the broadcast leave through this
					// interface, not whatever the routing table picks.
					client.Client.Bind(new IPEndPoint(ipAddress, 0));
					// The receive is started before the first send so that fast replies are not
					// lost.
					client.BeginReceive(OnReceive, state);

					// The broadcast is repeated up to the attempt count, since UDP replies can be
					// lost; for a command sent to one device the loop ends early once a reply
					// arrives.
					for (int i = 0; state.Continue && (i < attempts); i++)
					{
						client.Send(command, command.Length, _broadcastEndPoint);
						// The wait ends early when the handle is set, which happens only after a
						// reply to a non-request command; discovery always waits the full time per
						// attempt.
						state.WaitHandle.WaitOne(responseWaitTime);
					}
				}
				catch(SocketException)
				{
					// Ignore this exception and just
					// return the incomplete list
				}
				// Disposing the client on return makes the pending BeginReceive callback throw
				// ObjectDisposedException, which OnReceive swallows.
				return state.GetResponses();
			}
		}

		private static void OnReceive(IAsyncResult ar)
		{
			try
			{
				// The callback can run after the client or state has been disposed; those
				// exceptions only mean the collection window has closed.
				EndReceive(ar);
			}
			catch (NullReferenceException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (SocketException)
			{
				// Mono completes the pending receive of a closed socket with "interrupted".
			}
		}

		private static void EndReceive(IAsyncResult ar)
		{
			var state = ar.AsyncState as NetworkReceiveState;
			var client = state.Client;
			// A null local endpoint means the socket is already closed, so the late callback is
			// dropped.
			var localEp = client?.Client?.LocalEndPoint as IPEndPoint;
			if (localEp == null)
				return;

			var response = client.EndReceive(ar, ref localEp);
			if (IsValidReponse(state.Command, response))
			{
				state.AddResponse(response);
				// A discover request keeps listening for more devices; any directed command stops
				// at its first valid reply.
				state.Continue &= (state.Command[5] == Request);
			}

			if (state.Continue)
			{
				try
				{
					client.BeginReceive(OnReceive, state);
				}
				catch (SocketException)
				{
					// Ignore this exception and just wait for timeout in the calling code
				}
			}
			else
			{
				// Signal to the main thread that we're done
				state.WaitHandle.Set();
			}
		}

		private static bool IsValidReponse(byte[] command, byte[] response)
		{
			if (response.Length < 6)
				return false;
			if (response[0] != ProtocolHigh || response[1] != ProtocolLow)
				return false;
			// The length field must equal the datagram size, which rejects truncated or padded
			// packets.
			if (BitConverter.ToUInt16(response, 2) != response.Length)
				return false;
			if (response[4] != ProtocolVersion)
				return false;
			// The reply's command byte must match the request unless its high bit marks an error
			// reply.
			if (response[5] != command[5] && ((response[5] & 0x80) == 0))
				return false;
			// For directed commands the echoed MAC at bytes 6 to 11 must match the target, so
			// replies from other devices are ignored.
			if (command[5] != Request && !response.TakeArray(6, 6).SequenceEqual(command.TakeArray(6, 6)))
				return false;

			return true;
		}

		/// <summary>
		/// Creates a UDP command to detect devices within the same LAN.
		/// </summary>
		/// <returns>A command byte array.</returns>
		private static byte[] CreateDiscoverCommand()
		{
			return CreatePacket(DiscoverCommand, 6);
		}

		/// <summary>
		/// Creates command packet header.
		/// </summary>
		/// <param name="command">Command to be sent.</param>
		/// <param name="length">Length of command, in bytes.</param>
		/// <returns>
		/// Command packet with the header filled in.
		/// </returns>
		private static byte[] CreatePacket(byte command, int length)
		{
			var bytes = new byte[length];
			bytes[0] = ProtocolHigh;
			bytes[1] = ProtocolLow;
			// Little-endian length, e.g. 76 gives bytes 0x4C, 0x00, matching the BitConverter read
			// in IsValidReponse on little-endian hosts.
			bytes[2] = (byte)((length >> 0) & 0xFF);
			bytes[3] = (byte)((length >> 8) & 0xFF);
			// Commands are sent with version byte 0x00, while replies must carry ProtocolVersion
			// 0x01.
			bytes[4] = 0x00;
			bytes[5] = command;
			return bytes;
		}

		private static byte[] CreateGetAuthKeyCommand(MacAddress address)
		{
			var bytes = CreatePacket(GetAuthKeyCommand, 12);
			address.Value.CopyTo(bytes, 6);
			return bytes;
		}

		/// <summary>
		/// Creates a command to change network settings of a device.
		/// </summary>
		/// <param name="address">MAC address of the device.</param>
		/// <param name="settings">New network device parameters.</param>
		/// <param name="passwordBytes">Password encoded as bytes.</param>
		/// <returns>
		/// A command byte array.
		/// </returns>
		private static byte[] CreateSetIPCommand(MacAddress address, NetworkDevice settings, byte[] passwordBytes)
		{
			// Layout: 12-byte header with MAC, 2-byte password length, password padded with zeros
			// to 32 bytes, 30-byte settings block; 76 bytes in all.
			var bytes = CreatePacket(SetIPCommand, 12 + 2 + 32 + 30);
			address.Value.CopyTo(bytes, 6);
			BitConverter.GetBytes((ushort)passwordBytes.Length).CopyTo(bytes, 12);
			passwordBytes.CopyTo(bytes, 14);
			WriteDevice(settings, ref bytes, 46);
			return bytes;
		}

		private static byte[] CreateSetIPSecureCommand(MacAddress address, NetworkDevice settings, byte[] passwordBytes, byte[] authKey)
		{
			// Layout: 12-byte header with MAC, 30-byte settings block, 16-byte signature; 58
			// bytes.
			var bytes = CreatePacket(SetIPSecureCommand, 12 + 30 + 16);
			address.Value.CopyTo(bytes, 6);
			WriteDevice(settings, ref bytes, 12);
			Sign(ref bytes, passwordBytes, authKey);
			return bytes;
		}

		private static byte[] CreateResetSecureCommand(MacAddress address, byte[] passwordBytes, byte[] authKey)
		{
			var bytes = CreatePacket(ResetCommand, 12 + 16);
			address.Value.CopyTo(bytes, 6);
			Sign(ref bytes, passwordBytes, authKey);
			return bytes;
		}

		private static void Sign(ref byte[] bytes, byte[] passwordBytes, byte[] authKey)
		{
			// The last 16 bytes of the packet are reserved for the signature; everything before
			// them is signed.
			int length = bytes.Length - 16;
			using (var md5 = MD5.Create())
			{
				// The AES key is the MD5 of the password; the signed digest is MD5 over the auth
				// key followed by the packet body, in that order.
				var key = md5.ComputeHash(passwordBytes);
				md5.TransformBlock(authKey, 0, authKey.Length, null, 0);
				md5.TransformFinalBlock(bytes, 0, length);
				var authPayload = md5.Hash;

				using (var aes = Aes.Create())
				{
					aes.KeySize = 128;
					aes.BlockSize = 128;
					aes.Padding = PaddingMode.None;
					// A single 16-byte block with no padding, so ECB without an IV encrypts
					// exactly the digest.
					aes.Mode = CipherMode.ECB;
					using (var encryptor = aes.CreateEncryptor(key, null))
					{
						// The encrypted digest is written into the packet's last 16 bytes.
						encryptor.TransformBlock(authPayload, 0, 16, bytes, length);
					}
				}
			}
		}

		/// <summary>
		/// Parses commands and returns a collection of devices.
		/// </summary>
		/// <param name="responses">Raw device responses.</param>
		/// <returns>An enumerator with devices.</returns>
		private static IEnumerable<NetworkDevice> GetDevices(IEnumerable<byte[]> responses)
		{
			foreach (var response in responses)
				yield return ReadDevice(response, 6);
		}

		/// <summary>
		/// Parses a stream of bytes into a network device.
		/// </summary>
		/// <param name="bytes">A stream of bytes.</param>
		/// <param name="startIndex">The position of response structure within a stream.</param>
		/// <returns>
		/// A network device object.
		/// </returns>
		private static NetworkDevice ReadDevice(byte[] bytes, int startIndex)
		{
			using (var reader = new ByteReader(bytes, startIndex))
			{
				return new NetworkDevice
				{
					Id = reader.ReadUInt32(),
					SerialNumber = reader.ReadUInt32(),
					MacAddress = new MacAddress(reader.ReadBytes(6)),
					IPAddress = reader.ReadIPAddress(),
					SubnetMask = reader.ReadIPAddress(),
					Gateway = reader.ReadIPAddress(),
					DhcpEnabled = reader.ReadBoolean(),
					UseDefaultNetbiosName = reader.ReadBoolean(),
					NetbiosName = reader.ReadString(15, Encoding.ASCII).TrimEnd(' ').ToUpper(),
				};
			}
		}

		/// <summary>
		/// Writes a device structure into a byte array.
		/// </summary>
		/// <param name="device">Device to be written.</param>
		/// <param name="bytes">Byte array.</param>
		/// <param name="startIndex">The position of structure within a byte array.</param>
		private static void WriteDevice(NetworkDevice device, ref byte[] bytes, int startIndex)
		{
			using (var writer = new ByteWriter(bytes, startIndex))
			{
				writer.Write(device.IPAddress);
				writer.Write(device.SubnetMask);
				writer.Write(device.Gateway);
				writer.Write(device.DhcpEnabled);
				writer.Write(device.UseDefaultNetbiosName);
				// The settings block is 4+4+4+1+1+15 = 29 bytes, assuming 4-byte addresses and
				// 1-byte booleans; the command layouts reserve 30.
				writer.Write(device.NetbiosName.ToUpper().PadRight(15, ' '), 15, Encoding.ASCII);
			}
		}

		// Check if network interface can be used by this application
		private static bool IsAvailable(NetworkInterface x)
		{
			// Pick only non-loopback, active interfaces
			return x.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
				x.OperationalStatus == OperationalStatus.Up &&
				x.SupportsMulticast &&
				!x.IsReceiveOnly;
		}

		private static void OnCacheUpdated()
		{
			var handler = CacheUpdated;
			if (handler != null)
				handler(null, EventArgs.Empty);
		}

		/// <summary>
		/// Checks if there are any available network interfaces and returns their unicast IP addresses.
		/// </summary>
		/// <remarks>
		/// Can be used to populate list of interfaces to pick by user.
		/// </remarks>
		public static IPAddress[] MyIPAddresses
		{
			get
			{
				return NetworkInterface.GetAllNetworkInterfaces()
					.Where(IsAvailable)
					.SelectMany(x => x.GetIPProperties().UnicastAddresses)
					.Select(x => x.Address)
					.Where(x => x.AddressFamily == AddressFamily.InterNetwork)
					.ToArray();
			}
		}

		/// <summary>
		/// Returns the list of available network interfaces.
		/// </summary>
		public static NetworkInterface[] AvailableInterfaces
		{
			get
			{
				return NetworkInterface.GetAllNetworkInterfaces()
					.Where(IsAvailable)
					.ToArray();
			}
		}

		/// <summary>
		/// Finds the local interface address that lies in the same subnet as the specified target IP.
		/// </summary>
		/// <param name="ip">
		/// The IP of a device to find the local address for.
		/// </param>
		/// <returns>
		/// If interface found, returns its IP address. Otherwise, returns <c>0</c>.
		/// </returns>
		public static long FindBroadcastIP(IPAddress ip)
		{
			var bIP = ip.GetAddressBytes();

			// Both values use host byte order consistently, so the masked comparison holds
			// regardless of endianness.
			uint target = BitConverter.ToUInt32(bIP, 0);

			foreach (var ni in AvailableInterfaces)
			{
				foreach (var x in ni.GetIPProperties().UnicastAddresses)
				{
					if (x.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						uint address = BitConverter.ToUInt32((x.Address.GetAddressBytes()), 0);
						uint mask = BitConverter.ToUInt32((x.IPv4Mask.GetAddressBytes()), 0);

						// A zero mask would match every target, so it is skipped.
						if (mask != 0 && (target & mask) == (address & mask))
						{
							// The raw uint in host byte order is returned widened to long; 0 means
							// no interface shares the subnet.
							return address;
						}
					}
				}
			}

			return 0;
		}
	}
}
