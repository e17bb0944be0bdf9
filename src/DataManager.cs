using System;
using System.Collections.Generic;
using DLL_DordaVo.Manager;

namespace DordaVo
{
	/// <summary>
	/// Hands out the one shared instance of each manager, so every screen reads the same Settings.
	/// </summary>
	public static class DataManager
	{
		static readonly Dictionary<Type, object> istanze = new Dictionary<Type, object> {
			{ typeof (ISettingsManager), new SettingsManager () }
		};

		public static T Get<T> ()
		{
			return (T)istanze [typeof (T)];
		}
	}
}
