using System.Linq.Expressions;
using System.Reflection;

namespace MagnuM.ViewModels
{
    /// <summary>
    /// Forwards property reads and writes to the wrapped object, which must not be null.
    /// </summary>
    public abstract class ObservableObjectStub : IExtendedPropertyChanged
	{
		private readonly IExtendedPropertyChanged _realObservableObject;

		/// <summary>
		/// Конструктор
		/// </summary>
		protected ObservableObjectStub(IExtendedPropertyChanged realObservableObject)
		{
			_realObservableObject = realObservableObject;
		}

		/// <summary>
		/// Читает значение свойства по ключу
		/// </summary>
		/// <typeparam name="T">Тип значения</typeparam>
		/// <param name="key">Ключ свойства</param>
		/// <returns>Значение свойства, если его не существует, то default(<typeparamref name="T"/>)</returns>
		public T GetProperty<T>(string key)
		{
		    return _realObservableObject.GetProperty<T>(key);
		}

		/// <summary>
		/// Присваивает значение свойству по ключу
		/// </summary>
		/// <typeparam name="T">Тип значения</typeparam>
		/// <param name="key">Ключ свойства</param>
		/// <param name="value">Значение</param>
		public void SetProperty<T>(string key, T value)
		{
            _realObservableObject.SetProperty(key, value);
		}
        
    }
}
