using System;
using System.Collections;
using System.ComponentModel;

namespace PelroLia.ViewModels
{
    /// <summary>
    /// Интерфейс наблюдателя для списков, используется как обзерверверский паттерн
    /// </summary>
    public interface IListSelector
    {
        /// <summary>
        /// Событие обновления списков
        /// </summary>
        event EventHandler ItemsUpdated;

        /// <summary>
        /// Событие наступило, при изменении списков
        /// </summary>
        event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Отбражение списка в выводящей части программы
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Событие обновления может выполняться, если обновление возможно выполнить прямо сейчас
        /// (Нельзя обновлять, если уже идет подключение по COM порту, нельзя обновляться и идет операция и т.д).
        /// </summary>
        bool CanUpdate { get; }

        /// <summary>
        /// Коллекции списка 
        /// </summary>
        IList Items { get; }

        /// <summary>
        /// Номер позиции в списке
        /// </summary>
        int SelectedIndex { get; set; }

        /// <summary>
        /// Обновить список, возможно выполнять только после подготовки
        /// </summary>
        void Update();
    }
}
