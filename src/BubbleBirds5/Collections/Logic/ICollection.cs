using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.Collections.Logic
{
    /// <summary>
    /// Reward, found-count and set-count data for one CollectionsType.
    /// </summary>
    public interface ICollection
    {
        //Тип коллекции
        CollectionsType Id { get; }
        
        //Перечень вещей
        IEnumerable<CollectionItem> Items { get; }

        //Награды
        List<BaseReward> Rewards { get; }

        //Сколько найдено вещей
        int FoundItems { get; }
        
        //Всего вещей
        int TotalItems { get; }
        
        
        //Количество собранных полных наборов
        int FullSetCount { get; }

        //Содержится ли тип вещи в данной коллекции
        bool IsContain(CollectionItemType collectionItem);

        //Собрана ли вся коллекция
        bool IsCollected();
    }
}
