/*
 * Declares string-keyed generic property get and set, plus a weak subscription to a named property
 * whose trailing flag defaults to true.
 */
using System;
using System.Linq.Expressions;

namespace MagnuM.ViewModels
{
	public interface IWeakSubscribable
	{
		void WeakSubscribeToExtProperty<TProp>(string propName, Action<TProp> action, bool raseChangesAfterSubscribe = true);
	}

	public interface IExtendedPropertyChanged
	{
		void SetProperty<T>(string key, T value);
		T GetProperty<T>(string key);
	}
}
