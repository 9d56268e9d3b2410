using System;
using System.Threading;

namespace PelroLia
{
    /// <summary>
    /// Интерфейс блокировки операций при работе 'Mock'
    /// </summary>
    public interface IOperation
    {
        /// <summary>
        /// Класс обработчика потока считывания данных после мимической операции
        /// </summary>
        ManualResetEvent Handler { get; }

        /// <summary>
        /// Запускает компоненты мимической (неимической) работы
        /// </summary>
        void Start();

        /// <summary>
        /// Событие окончания мимической операции
        /// </summary>
        void OnEnd();

        /// <summary>
        /// Прекращает мимическую операцию
        /// </summary>
        void Cancel();

        /// <summary>
        /// Работает ли мимическая операция
        /// </summary>
        /// <returns></returns>
        bool IsRunning();

        /// <summary>
        /// Ждать окончания мимической операции
        /// </summary>
        void Wait();

        /// <summary>
        /// Подождать определноное количество миллисекунд для мимической операции
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        bool Wait(double ms);

        /// <summary>
        /// Подождать определенный отрезок времени мимической операции
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        bool Wait(TimeSpan time);
    }
}
