using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using PelroLia.Devices.Base;
using System.Text.RegularExpressions;
using PelroLia.Common;
using static PelroLia.LocaleBase;

namespace PelroLia.Devices.Firmwares
{
    /// <summary>
    /// Мхекс-парсер для устройств со смещением адреса памяти
    /// </summary>
    public class FirmwareReader
    {
        #region .ctor

        /// <summary>
        /// Создает класс парсера мхекс-файлов
        /// </summary>
        /// <param name="id">Идентификатор счетчика</param>
        /// <param name="hexSize">Размер памяти в КБайтах</param>
        /// <param name="hexProtect">Размер защищенной области памяти в КБайтах</param>
        /// <param name="isMiklaVersion">Возможно использовать версии, как в памяти Микла</param>
        public FirmwareReader(uint id, int hexSize, int hexProtect, bool isMiklaVersion)
        {
            ID = id;
            // HexSize and HexProtect are in kilobytes; every bounds and checksum calculation
            // multiplies them by 1024.
            HexSize = hexSize;
            HexProtect = hexProtect;
            IsMiklaVersion = isMiklaVersion;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Идентификатор устройства, по умолчанию 0
        /// </summary>
        public uint ID { get; protected set; }

        /// <summary>
        /// Размер памяти устройства в КБайтах, по умолчанию 0
        /// </summary>
        public int HexSize { get; protected set; }

        /// <summary>
        /// Размер защищенной области ППЗУ в КБайтах, по умолчанию 0
        /// </summary>
        public int HexProtect { get; protected set; }

        /// <summary>
        /// Может ли счетчик использовать память как в счетчике Микла
        /// </summary>
        public bool IsMiklaVersion { get; protected set; }

        /// <summary>
        /// Информация о версии ПО
        /// </summary>
        public VersionInfo Version { get; protected set; }

        /// <summary>
        /// Описание ошибки
        /// </summary>
        public string ExceptionMessage { get; protected set; }

        #endregion

        /// <summary>
        /// Формат ожидаемого файла
        /// </summary>
        protected string _fileFormat = ".mhx";
        
        /// <summary>
        /// Попытаться обработать файл
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        /// <param name="kBytes"></param>
        /// <param name="memory">Память устройства, в которое необходимо прошить прошивку</param>
        /// <returns></returns>
        public bool TryCreateMemoryImage(string path, bool[] kBytes, IList<byte> memory)
        {
            // Any exception from parsing, including file-not-found and wrong-extension errors from
            // CheckFile, becomes a false result. Memory and kBytes may then hold a partly written
            // image.
            try
            {
                CreateMemoryImage(path, kBytes, memory);
            }
            catch (Exception ex)
            {
                Log.Add(ex);
                ExceptionMessage = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Попытаться получить код устройства, с которым совместим этот файл
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        /// <param name="id">Код устройства</param>
        /// <returns></returns>
        public bool TryGetDeviceId(string path, out uint id)
        {
            // id stays 0 when parsing throws, so callers must check the return value rather than
            // the id.
            id = 0;
            try
            {
                id = GetDeviceId(path);
            }
            catch (Exception ex)
            {
                Log.Add(ex);
                ExceptionMessage = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Получить идентификатор в файле прошивки
        /// </summary>
        /// <param name="path">Путь к файлу прошивки</param>
        /// <returns></returns>
        protected virtual uint GetDeviceId(string path)
        {
            CheckFile(path);

            uint id = 0;
            using (var fileStrings = File.OpenText(path))
            {
                string mhxString = fileStrings.ReadLine();

                // An empty or very short first line yields id 0 without an exception, so
                // TryGetDeviceId reports success with id 0.
                if (string.IsNullOrEmpty(mhxString) || mhxString.Length < 4)
                    return id;

                // Matches "S0", any two count characters, the 8 hex digits captured as the
                // identifier, any number of repeats of "4553", then 8 more characters. The line is
                // upper-cased first, so lowercase hex also matches.
                var reg = new Regex(@"S0.{2}(?<id>[0-9A-F]{8})(4553)*(?<ver>.{8})");
                var match = reg.Match(mhxString.ToUpper());

                if (!match.Success)
                    throw new InvalidOperationException(Locale.BaseDevice.MeterIdentificatorNotFount);
                // The captured identifier is read as hexadecimal, e.g. "00001A2B" gives 0x1A2B.
                return uint.Parse(match.Groups["id"].ToString(), System.Globalization.NumberStyles.HexNumber);
            }
        }

        /// <summary>
        /// Создание файла прошивки
        /// </summary>
        /// <param name="path">Путь к файлу прошивки</param>
        /// <param name="kBytes"></param>
        /// <param name="memory">Память устройства, которую необходимо прошить</param>
        /// <param name="readOnlyVersion">Прочитать только версию ПО из файла</param>
        public virtual void CreateMemoryImage(string path, bool[] kBytes, IList<byte> memory, bool readOnlyVersion = false)
        {
            CheckFile(path);

            // Both buffers are reset before any record is applied, so every call starts from the
            // same state. memory needs at least 1024 * HexSize elements and kBytes at least
            // HexSize flags, because records index them by address and by address >> 10.
            kBytes.Memset(false, kBytes.Length);
            memory.Memset<byte>(0xFF, 1024 * HexSize);

            string strCRC = "";

            // CRC is set when a checksum record was seen; idok, rev and date together enable the
            // early return in version-only mode.
            var CRC = false;
            bool idok = false, rev = false, date = false;

            using (StreamReader fileStrings = File.OpenText(path))
            {
                string mhxString = string.Empty;
                var currentIndex = 0;

                while ((mhxString = fileStrings.ReadLine()) != null)
                {
                    currentIndex++;

                    // Lines shorter than 4 characters or not starting with 'S' are ignored. Record
                    // types other than 0, 2 and 3 fall through the switch untouched.
                    if (mhxString.Length < 4 || mhxString[0] != 'S')
                        continue;

                    switch (mhxString[1])
                    {
                        case '0':
                            // The identifier and version check only runs on the first line; an S0
                            // record elsewhere skips it.
                            if (currentIndex == 1)
                            {
                                Version = CheckID(mhxString, currentIndex);
                                idok = true;
                            }
                            if (currentIndex == 2)
                            {
                                CheckRevision(mhxString, Version);
                                rev = true;
                            }
                            // A checksum record has byte count 08 and 22 characters: "S0", two
                            // count characters, 16 checksum characters and two trailing characters
                            // that are not read.
                            if (mhxString.Substring(2, 2) == "08" && mhxString.Length == 22)
                            {
                                CRC = true;
                                strCRC = mhxString.Substring(4, 16);
                            }
                            // Six bytes follow the count: year, month, day, hour, minute and
                            // second. The year byte is added to 2000.
                            if (mhxString.Substring(2, 2) == "0E") // Date
                            {
                                int loc = 4;
                                byte year = HexToByte(mhxString[loc++], mhxString[loc++]);
                                byte month = HexToByte(mhxString[loc++], mhxString[loc++]);
                                byte day = HexToByte(mhxString[loc++], mhxString[loc++]);
                                byte hour = HexToByte(mhxString[loc++], mhxString[loc++]);
                                byte minute = HexToByte(mhxString[loc++], mhxString[loc++]);
                                byte second = HexToByte(mhxString[loc++], mhxString[loc]);

                                Version.Date = new DateTime(year + 2000, month, day, hour, minute, second);
                                date = true;
                            }
                            // In version-only mode, parsing stops once identifier, revision and
                            // timestamp are all known. Data records after that point and the
                            // checksum comparison are skipped.
                            if (idok && rev && date && readOnlyVersion)
                                return;
                            break;

                        case '3':
                        case '2':
                            {
                                // S2 records carry a 3-byte address and S3 records a 4-byte
                                // address, which sets both the address width and where data
                                // starts.
                                var adrBite = (mhxString[1] == '2') ? 3 : 4;

                                if (!int.TryParse(mhxString.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out int lenString))
                                    throw new InvalidOperationException($"{Locale.BaseDevice.ExceptionFile} ({Locale.BaseDevice.Stroke} {currentIndex}) - число байт в строке");

                                // The byte count covers address, data and the final checksum byte,
                                // so the line must be exactly 4 + 2 * count characters. For
                                // example, S2 with count 0x14 needs 44 characters.
                                if (mhxString.Length != lenString * 2 + 4)
                                    throw new InvalidOperationException($"{Locale.BaseDevice.ExceptionFile} ({Locale.BaseDevice.Stroke} {currentIndex}) - длина строки с учетом числа байт");

                                if (!uint.TryParse(mhxString.Substring(4, 2 * adrBite), System.Globalization.NumberStyles.HexNumber, null, out uint adrHex))
                                    throw new InvalidOperationException($"{Locale.BaseDevice.ExceptionFile} ({Locale.BaseDevice.Stroke} {currentIndex})");

                                // Strips device base-address bits so the address becomes an offset
                                // into the memory buffer.
                                CheckMemoryShift(ref adrHex);
                               
                                // Data may not start inside the protected area or run past HexSize
                                // kilobytes. For example, with HexProtect 4 and HexSize 128, the
                                // address must be at least 4096 and the end no more than 131072.
                                if (adrHex < HexProtect * 1024 || adrHex + lenString - adrBite - 1 > 1024 * HexSize)
                                    throw new InvalidOperationException($"{Locale.BaseDevice.ExceptionFile} ({Locale.BaseDevice.Stroke} {currentIndex}) - превышен HexSize или HexProtect");

                                // Data begins right after the address characters: position 10 for
                                // S2 and 12 for S3.
                                int loc = 4 + adrBite * 2;
                                int j = 0;
                                // Data byte count is the byte count minus the address and the
                                // record checksum byte. For count 0x14 in S2, that is 20 - 3 - 1 =
                                // 16 bytes; the record checksum itself is never verified.
                                while (j < lenString - adrBite - 1)
                                {
                                    // Each written byte marks its 1 KB page, e.g. address 0x0C05
                                    // marks page 3. The checksum below uses these page marks.
                                    uint pageNumber = adrHex >> 10;
                                    memory[(int)adrHex] = HexToByte(mhxString[loc], mhxString[loc + 1]);
                                    kBytes[pageNumber] = true;
                                    adrHex++;
                                    j++;
                                    loc += 2;
                                }
                                break;
                            }
                    }
                }
            }

            // Without a checksum record, the image is accepted as parsed.
            if (strCRC == "")
            {
                if (CRC)
                    throw new InvalidOperationException(Locale.BaseDevice.LostCRC);
                return;
            }

            // The checksum runs over the marked pages from HexProtect up to HexSize - 1, whole
            // 1024-byte pages at a time, including 0xFF fill bytes. Each byte is weighted by a
            // power of 7 that keeps growing across pages: the first byte counts once, the second
            // times 7, the third times 49, and so on.
            ulong checkSumm = 0;
            ulong mnoit = 1;

            for (int j = HexProtect; j < HexSize; j++)
            {
                if (kBytes[j])
                    for (int k = 0; k < 1024; k++)
                    {
                        checkSumm = checkSumm + (ulong)memory[j * 1024 + k] * mnoit;
                        mnoit *= 7;
                    }
            }

            // The 64-bit sum becomes 16 hex characters in BitConverter byte order. On a
            // little-endian machine the least significant byte comes first, e.g. 0x0102 becomes
            // "0201000000000000". The comparison is exact and case-sensitive.
            string HexCRC = string.Join("", BitConverter.GetBytes(checkSumm).Select(x => x.ToString("X2")).ToArray());
            if (strCRC != HexCRC)
                throw new InvalidOperationException(Locale.BaseDevice.FileCrcException);
        }

        /// <summary>
        /// Проверка файла на корректность перед парсингом
        /// </summary>
        /// <param name="filePath"></param>
        protected virtual void CheckFile(string filePath)
        {
            if (!File.Exists(filePath))
                throw new InvalidOperationException(Locale.BaseDevice.FileNotFound);

            // The extension must equal _fileFormat exactly, so a differently cased extension is
            // rejected.
            if (Path.GetExtension(filePath) != _fileFormat)
                throw new InvalidOperationException(Locale.BaseDevice.WrongFileFormat);
        }

        /// <summary>
        /// Провверка смещения адреса в памяти
        /// </summary>
        /// <param name="shift"></param>
        protected virtual void CheckMemoryShift(ref uint shift)
        {
            // Each mask is tested on its own bits. For example, 0x08001000 becomes 0x1000. The
            // second test needs both 0x80000000 and 0x10000000 set, so 0x90000400 becomes 0x400.
            if ((shift & 0x08000000) == 0x08000000)
            {
                shift -= 0x08000000;
            }
            if ((shift & 0x90000000) == 0x90000000)
            {
                shift -= 0x90000000;
            }
        }

        /// <summary>
        /// Проверка идентификатора устройства
        /// </summary>
        /// <param name="line">Строка в файле прошивки</param>
        /// <param name="lineId">Индекс строки в файле прошиви</param>
        /// <returns>Версия ПО</returns>
        protected virtual VersionInfo CheckID(string line, int lineId)
        {
            // The pattern is built from ID as 8 uppercase hex digits, e.g. ID 0x1A2B gives
            // "00001A2B". The match may sit anywhere in the line, and group 3 captures the 8
            // characters after the optional "4553" repeats.
            Regex IDreg = new Regex(string.Format("({0:X8})(4553)*(.{{8}})", ID));
            if (!IDreg.IsMatch(line.ToUpper()))
                throw new InvalidOperationException(Locale.BaseDevice.OtherDeviceMeter);

            // Hex parsing into a signed int accepts 8 digits, so values above 0x7FFFFFFF become
            // negative. The byte handling below still sees the same four bytes.
            if (!int.TryParse(IDreg.Match(line.ToUpper()).Groups[3].ToString(), System.Globalization.NumberStyles.HexNumber, null, out int ver))
                throw new InvalidOperationException($"{Locale.BaseDevice.ExceptionFile} ({Locale.BaseDevice.Stroke} {lineId})");

            if (IsMiklaVersion)
                return GetMiklaVersion(ver);

            // Reversing the bytes on a little-endian machine gives the most significant byte
            // first, so "01020304" yields components 1, 2, 3, 4.
            var intVer = BitConverter.GetBytes(ver).Reverse().ToArray();
            return new VersionInfo(intVer[0], intVer[1], intVer[2], intVer[3]);
        }

        /// <summary>
        /// Конверсия версии справочника в фомат, который был в памяти Микла
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        protected virtual VersionInfo GetMiklaVersion(int version)
        {
            // Swaps byte order, then splits the resulting number in decimal. For example, text
            // "655B1200" parses to 0x655B1200, swaps to 0x125B65 = 1203045, and gives sub 12, main
            // 3 and pcb 45.
            var ver = BitConverter.ToUInt32(BitConverter.GetBytes(version).Reverse().ToArray(), 0);

            var subVersion = ver / 100000 % 100;
            var mainVersion = ver / 1000 % 100;
            var pcbVersion = ver % 1000;

            return new VersionInfo((int)subVersion, (int)mainVersion, (int)pcbVersion, -1 )
            {
                IsMiklaVersion = true
            };
        }

        /// <summary>
        /// Проверка ревизии файла прошивки
        /// </summary>
        /// <param name="s"></param>
        /// <param name="version"></param>
        protected virtual void CheckRevision(string s, VersionInfo version)
        {
            // Only a line starting with "S010" of exactly 16 characters is used. It contains five
            // data bytes at positions 4 to 13.
            if (s.IndexOf("S010") == 0 && s.Length == 16)
            {
                byte[] hexRev = new byte[5];
                for (int revIndex = 0; revIndex < hexRev.Length; revIndex++)
                {
                    if (!byte.TryParse(s.Substring(4 + revIndex * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out hexRev[revIndex]))
                    {
                        hexRev = null;
                        break;
                    }
                }
                if (hexRev != null)
                {
                    // The first four bytes form the revision in BitConverter order, and a non-zero
                    // fifth byte sets RevisionPlus. On a little-endian machine, 05 00 00 00 01
                    // gives revision 5 with RevisionPlus true. If any byte fails to parse, the
                    // version is left unchanged.
                    var rev = BitConverter.ToInt32(hexRev, 0);
                    if (version != null)
                    {
                        version.Revision = rev;
                        version.RevisionPlus = hexRev[4] != 0;
                    }
                }
            }
        }

        /// <summary>
        /// Преобразование двух шестнадцатеричных символов в байт
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        protected static byte HexToByte(char c1, char c2)
        {
            byte b1, b2;

            // Each character maps by its offset from 'a', 'A' or '0', e.g. '3' and 'F' give 3 * 16
            // + 15 = 0x3F.
            if (c1 >= 'a')
                b1 = (byte)(c1 - 'a' + 10);
            else if (c1 >= 'A')
                b1 = (byte)(c1 - 'A' + 10);
            else
                b1 = (byte)(c1 - '0');

            if (c2 >= 'a')
                b2 = (byte)(c2 - 'a' + 10);
            else if (c2 >= 'A')
                b2 = (byte)(c2 - 'A' + 10);
            else
                b2 = (byte)(c2 - '0');

            return (byte)(b1 * 16 + b2);
        }
    }    
}
