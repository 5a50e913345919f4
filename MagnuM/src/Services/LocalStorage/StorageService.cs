/*
 * Keeps the car list and one app settings row in memory, backed by a SQLite file in the documents
 * folder. The constructor opens the file, creates both tables and loads them. Callers change the
 * in-memory objects and call Save to write them back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MagnuM.Objects;
using SQLite;

namespace MagnuM.Services.LocalStorage
{
    public class StorageService : IStorageService
    {
        public StorageService()
        {
            var dataDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            var datastoreFile = Path.Combine(dataDir, "userData.sql");
            _connection = new SQLiteConnection(datastoreFile, true);
            // Any table-creation error is swallowed, so construction still reaches Load.
            try
            {
                _connection.CreateTable<CarInfo>();
                _connection.CreateTable<AppSettings>();
            }
            catch (System.Exception)
            {

            }
            Load();
        }

        /// <summary>
        /// Deletes stored cars whose Id is missing from the in-memory list, then writes each
        /// remaining car and the settings row.
        /// </summary>
        public void Save()
        {
            var notInCurrent = from table in _connection.Table<CarInfo>().ToList()
                where !_cars.Any(c => c.Id == table.Id)
                select table;

            var list = notInCurrent.ToList();

            foreach (var item in list)
            {
                _connection.Delete(item);
            }

            foreach(var car in _cars)
            {
                // An Id of -1 is treated as not yet stored and is inserted; any other Id is
                // updated in place.
                if (car.Id == -1)
                {
                    _connection.Insert(car);
                }
                else
                {
                    _connection.Update(car);
                }
            }
            if (_appSettings.Id == -1)
            {
                _connection.Insert(_appSettings);
            }
            else
            {
                _connection.Update(_appSettings);
            }
        }
        public void Load()
        {
            _cars = _connection.Table<CarInfo>().ToList();
            // Only the first settings row is read; if none is stored, a new AppSettings is created
            // for Save to write.
            _appSettings = _connection.Table<AppSettings>().FirstOrDefault();
            if (_appSettings == null)
            {
                _appSettings = new AppSettings();
            }
        }
        public List<CarInfo> Cars => _cars;
        public AppSettings AppSettings => _appSettings;

        private void OpenConnection()
        {
        }
        private void CloseConnection()
        {
        }
        private List<CarInfo> _cars;
        private AppSettings _appSettings;
        private readonly SQLiteConnection _connection;
    }
}
