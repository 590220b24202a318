using UnityEngine;
using System.Collections.Generic;
using CalveVel.Helpers.Singleton;

/// <summary>
/// Хелпер для по работе со спрайтколлекциями
/// </summary>
public class Tk2DSpriteCollections : Singleton<Tk2DSpriteCollections>
{
	/// <summary>
	/// Прайтколекции проекта
	/// </summary>
	[SerializeField]
	tk2dSpriteCollectionData[] _spriteCollections;
	/// <summary>
	/// Словарь прайтколекций по именам
	/// </summary>
	private Dictionary<string, tk2dSpriteCollectionData> _spriteCollectionsDict = new Dictionary<string, tk2dSpriteCollectionData>();
	
	/// <summary>
	/// Инициализация
	/// </summary>
	public override void Init()
	{
		// The dictionary is filled here, so lookups before Init return null.
		base.Init();
		InitializeDictionary();
	}
	
	/// <summary>
	/// Получить спрайтколлекцию по имени
	/// </summary>
	/// <param name="collectionName"></param>
	/// <returns></returns>
	public tk2dSpriteCollectionData GetSpriteCollection(string collectionName)
	{
		// Unknown names return null rather than throwing.
		if (!_spriteCollectionsDict.ContainsKey(collectionName)) return null;
		return _spriteCollectionsDict[collectionName];
	}

	/// <summary>
	/// Инициализация спрайтколекций
	/// </summary>
	private void InitializeDictionary()
	{
		// Null entries are skipped. On duplicate collection names the first one in the array wins
		// and later ones are ignored.
		foreach (tk2dSpriteCollectionData collection in _spriteCollections)
		{
            if (collection == null) continue;
            
            string collectionName = collection.spriteCollectionName;
			
            if (!_spriteCollectionsDict.ContainsKey(collectionName))
			{
				_spriteCollectionsDict.Add(collectionName, collection);
			}
		}
	}
}
