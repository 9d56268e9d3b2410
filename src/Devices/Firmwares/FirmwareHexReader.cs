using PelroLia.Devices.Base;
using PelroLia.HexFile;
using static PelroLia.LocaleBase;
using System;
using System.Collections.Generic;
using System.IO;

namespace PelroLia.Devices.Firmwares
{
    /// <summary>
    /// Хекс-парсер для устройств со смещением 0 адреса памяти (ПП1(И))
    /// </summary>
    public class FirmwareHexReader : FirmwareReader
    {
        #region .ctor

        /// <summary>
        /// Создает класс парсера хекс-файлов
        /// </summary>
        /// <param name="id">Идентификатор счетчика</param>
        /// <param name="hexSize">Размер памяти в КБайтах</param>
        /// <param name="hexProtect">Размер защищенной области памяти в КБайтах</param>
        /// <param name="isMiklaVersion">Возможно использовать версии, как в памяти Микла</param>
        public FirmwareHexReader(uint id, int hexSize, int hexProtect, bool isMiklaVersion)
            : base(id, hexSize, hexProtect, isMiklaVersion)
        {
            // CheckFile compares the extension case-sensitively, so only files ending exactly in
            // ".hex" are accepted.
            _fileFormat = ".hex";
        }

        #endregion

        /// <summary>
        /// Получить код устройства для ПП1 или SP1, на которое неизвестно
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        /// <returns></returns>
        protected override uint GetDeviceId(string path)
        {
            // The file is not read. Any file is reported as matching the ID given to the
            // constructor.
            return ID;
        }

        /// <summary>
        /// Создает файл прошивки
        /// </summary>
        /// <param name="path">Путь к файлу прошивки</param>
        /// <param name="kBytes"></param>
        /// <param name="memory">Память устройства, которую необходимо прошить</param>
        /// <param name="readOnlyVersion">Прочитать только версию ПО из файла</param>
        public override void CreateMemoryImage(string path, bool[] kBytes, IList<byte> memory, bool readOnlyVersion = false)
        {
            CheckFile(path);

            kBytes.Memset(false, kBytes.Length);
            memory.Memset<byte>(0xFF, 1024 * HexSize);

            var parser = new HexConverter();
            var lines = parser.GetHexLines(File.ReadAllLines(path));

            // The first record must be the header: exactly 29 characters with the fixed marker at
            // position 9. Otherwise the whole file is rejected.
            var currentLine = lines[0];
            if (currentLine.Text.Length != 29 || currentLine.Text.Substring(9, 12) != "325122564553")
                throw new InvalidOperationException(Locale.BaseDevice.ExceptionFile);

            var times4 = false;

            uint memoryShift = 0;

            Version = new VersionInfo(currentLine[10], currentLine[11], currentLine[12], -1);

            // Starts at 1 because record 0 is the header checked above.
            for (var lineIndex = 1; lineIndex < lines.Length; lineIndex++)
            {
                var line = lines[lineIndex];
                if (line.RecordType == 0x54)
                    continue;

                // A 0x55 record ends parsing, and records after it are ignored. times4 stays true
                // only when the loop leaves through this break, and that is what HasPicture
                // reports.
                times4 = line.RecordType == 0x55;
                if (times4)
                    break;

                switch (line.RecordType)
                {
                    case 0x04:
                        // Bytes 4 and 5 are the upper address half, most significant first: 1D 00
                        // gives 0x1D000000.
                        memoryShift = BitConverter.ToUInt32(new[] { line[5], line[4], (byte)0x00, (byte)0x00 }, 0) << 16;
                        break;

                    case 0x00:
                        {
                            var offset = line.Address;
                            var realAddress = memoryShift | offset;
                            var bytesCount = line.ByteCount;

                            // Records lying wholly inside 0x1FC00000..0x1FC03000 are skipped
                            // without error.
                            if (realAddress < 0x1FC00000 || (realAddress + bytesCount) >= 0x1FC03000)
                            {
                                if (realAddress < 0x1D000000 || (realAddress + bytesCount) >= 0x1F080000)
                                    throw new InvalidOperationException(string.Format(Locale.BaseDevice.InvalidLine, lineIndex));

                                // Rebases so 0x1D000000 is memory[0]: 0x1D000400 lands at index
                                // 0x400, page 1.
                                realAddress -= 0x1D000000;
                                for (int i = 0; i < bytesCount; i++)
                                {
                                    kBytes[realAddress >> 10] = true;
                                    // Data starts at byte 4, after the count, the two address
                                    // bytes and the type.
                                    memory[(int)realAddress++] = line[i + 4];
                                }
                            }

                            break;
                        }
                }
            }

            Version.HasPicture = times4;
        }
    }
}
