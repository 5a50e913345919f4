using MagnuM.Objects;
using System.Collections.Generic;

namespace MagnuM.Services.LocalStorage
{
    public interface IStorageService
    {
        #region static properties
        /// <summary>
        /// Both lists are held in memory; only Save writes them to the file and only Load reads
        /// them back.
        /// </summary>
        List<CarInfo> Cars { get; }
        AppSettings AppSettings { get; }
        #endregion

        /// <summary>
        /// Сохранение данных в файл
        /// </summary>
        void Save();

        /// <summary>
        /// Считывание данных из файла
        /// </summary>
        void Load();
    }
}
