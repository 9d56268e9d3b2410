using System.Runtime.InteropServices;

namespace RenraZo.Usb
{
    /// <summary>
    /// Структура возможностей HID-устройства
    /// </summary>
    internal struct HidCapabilitites
    {
        /// <summary>
        /// Часть спецификации описывающий модель устройства, для которой приложено
        /// </summary>
        public ushort Usage;

        /// <summary>
        /// Группа, имеющая общие функции
        /// </summary>
        public ushort UsagePage;

        /// <summary>
        /// Максимальная длина отчета, считываемого устройством
        /// </summary>
        public ushort InputReportByteLength;

        /// <summary>
        /// Максимальная длина отчета, отправляемого устройством
        /// </summary>
        public ushort OutputReportByteLength;

        /// <summary>
        /// Максимальная длина отчета, отправляемого либо принимаемого устройством
        /// </summary>
        public ushort FeatureReportByteLength;

        /// <summary>
        /// 17 зарезервированных значений
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public ushort[] Reserved;

        /// <summary>
        /// Количество структур HIDP_LINK_COLLECTION_NODE
        /// </summary>
        public ushort NumberLinkCollectionNodes;

        /// <summary>
        /// Количество информации, возвращаеммой функцией HidP_GetButtonCaps
        /// для получения входящих отчетов
        /// </summary>
        public ushort NumberInputButtonCaps;

        /// <summary>
        /// Количество информации, возвращаеммой функцией HidP_GetValueCaps
        /// для получения входящих отчетов
        /// </summary>
        public ushort NumberInputValueCaps;

        /// <summary>
        /// Количество индексов данных для входящих отчетов
        /// </summary>
        public ushort NumberInputDataIndices;

        /// <summary>
        /// Количество информации, возвращаемой HidP_GetButtonCaps 
        /// для отправки отчетов
        /// </summary>
        public ushort NumberOutputButtonCaps;

        /// <summary>
        /// Количество информации, возвращаемой HidP_GetValueCaps
        /// для отправки отчетов
        /// </summary>
        public ushort NumberOutputValueCaps;

        /// <summary>
        /// Количество индексов данных для отправки отчетов
        /// </summary>
        public ushort NumberOutputDataIndices;

        /// <summary>
        /// Количество информации, возвращаемой HidP_GetButtonCaps
        /// для получения или отправки отчетов
        /// </summary>
        public ushort NumberFeatureButtonCaps;

        /// <summary>
        /// Количество информации, возвращаемой HidP_GetValueCaps
        /// для получения или отправки отчетов
        /// </summary>
        public ushort NumberFeatureValueCaps;

        /// <summary>
        /// Количество индексов данных
        /// для получения или отправки отчетов
        /// </summary>
        public ushort NumberFeatureDataIndices;
    }
}
