/*
 * Fetches a game profile keyed by its type's simple name, so callers pass only the type.
 */
using GameFramework.GameSaver;
using UnityGameFramework.Runtime;

namespace GarviRio {
	public static class GameSaverExt
	{
		public static T GetGameProfile<T>(this GameSaverComponent gameSaver) where T : GameProfileBase
		{
			return gameSaver.GetGameProfile<T>(typeof(T).Name);
		}

	}
}
