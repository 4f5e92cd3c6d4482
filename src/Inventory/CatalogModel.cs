/*
 * Item catalog built on ItemCollection; AddItem uses the base class's stack-counting add.
 */
namespace Inventory
{
    public class CatalogModel : ItemCollection
    {
        public long LastUpdatedTime;
        public CatalogModel() : base() { }

        public void AddItem(ItemModel itemModel)
        {
            AddItemWithStackCount(itemModel);
        }
    }
}
