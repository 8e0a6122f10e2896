/*
 * Turns a DataModel's entity tree into nested ValueItemList menus, filters such menus by text, and
 * mirrors entities into a CheckedEntity tree. Each Create method starts at model.EntityRoot and
 * recurses through its own Fill method. The three Fill methods differ only in the flag they test:
 * UseInResult, UseInConditions or UseInSorting. Attributes become leaf items with ID as value and
 * Caption as text. Sub-entities become group items holding their own items as children.
 */
using System.Collections.Generic;
using System.Linq;
using Korzh.WpfControls;
// ReSharper disable ClassWithVirtualMembersNeverInherited.Local

namespace Korzh.EasyQuery.Shared
{
    internal static class SharedMethods
    {
        #region CreateValueItemsFromDataModel

        public static ValueItemList CreateQCValueItemsFromDataModel(DataModel model)
        {
            ValueItemList ret = new ValueItemList();

            FillQCValueItemList(model.EntityRoot, ret);
            
            return ret;
        }

        private static void FillQCValueItemList(DataModel.Entity entity, ValueItemList items)
        {
            // At every level, attributes are added before sub-entity groups, so leaves come first
            // in each list.
            foreach (var a in entity.Attributes.Where(a => a.UseInResult))
            {
                ValueItem item = new ValueItem(a.ID, a.Caption);
                items.Add(item);
            }

            foreach (var subEntity in entity.SubEntities.Where(e => e.UseInResult))
            {
                // Group items are built from the entity Name alone and carry no attribute ID.
                var valueItem = new ValueItem(subEntity.Name);
                valueItem.Children = new ValueItemList();
                FillQCValueItemList(subEntity, valueItem.Children);
                // Empty groups are dropped after recursion. For example, a sub-entity whose only
                // attribute has UseInResult false gets zero children, so no group is added for it.
                if (valueItem.Children.Count > 0) //hide empty entities
                    items.Add(valueItem);
            }

        }

        public static ValueItemList CreateQPValueItemsFromDataModel(DataModel model)
        {
            ValueItemList ret = new ValueItemList();

            FillQPValueItemList(model.EntityRoot, ret);
            
            return ret;
        }
    
        /// <summary>
        /// Same shape as FillQCValueItemList, but selects by UseInConditions.
        /// </summary>
        private static void FillQPValueItemList(DataModel.Entity entity, ValueItemList items)
        {
            foreach (var a in entity.Attributes.Where(a => a.UseInConditions))
            {
                ValueItem item = new ValueItem(a.ID, a.Caption);
                items.Add(item);
            }
            foreach (var subEntity in entity.SubEntities.Where(e => e.UseInConditions))
            {
                var valueItem = new ValueItem(subEntity.Name);
                valueItem.Children = new ValueItemList();
                FillQPValueItemList(subEntity, valueItem.Children);
                if (valueItem.Children.Count > 0) //hide empty entities
                    items.Add(valueItem);
            }

        }

        public static ValueItemList CreateQSValueItemsFromDataModel(DataModel model)
        {
            ValueItemList ret = new ValueItemList();

            FillQSValueItemList(model.EntityRoot, ret);
            
            return ret;
        }
    
        /// <summary>
        /// Same shape again, selecting by UseInSorting.
        /// </summary>
        private static void FillQSValueItemList(DataModel.Entity entity, ValueItemList items)
        {
            foreach (var a in entity.Attributes.Where(a => a.UseInSorting))
            {
                ValueItem item = new ValueItem(a.ID, a.Caption);
                items.Add(item);
            }

            foreach (var subEntity in entity.SubEntities.Where(e => e.UseInSorting))
            {
                var valueItem = new ValueItem(subEntity.Name);
                valueItem.Children = new ValueItemList();
                FillQSValueItemList(subEntity, valueItem.Children);
                if (valueItem.Children.Count > 0) //hide empty items
                    items.Add(valueItem);
            }

        }
        #endregion

        /// <summary>
        /// If an item's Text contains s, it is kept as-is with its whole subtree. Otherwise a fresh
        /// copy is built that keeps only matching descendants. For example, s "nam" on group
        /// "Customer" with children "Name" and "City" yields a "Customer" copy holding only "Name".
        /// </summary>
        public static ValueItemList Filter(string s, ValueItemList inList)
        {
            ValueItemList outList = new ValueItemList();

            foreach(var it in inList)
            {
                // Ordinal, case-insensitive substring test. An empty s gives index 0, so every
                // item matches.
                if (it.Text.IndexOf(s, System.StringComparison.OrdinalIgnoreCase) >= 0)
                    outList.Add(it);
                else
                {
                    var newVitem = new ValueItem(it.Value, it.Text);
                    newVitem.Children = Filter(s, it.Children);
                    if (newVitem.Children.Count > 0)
                        outList.Add(newVitem);

                }
            }
            return outList;
        }

        public static void FillCheckedEntities(IList<Korzh.EasyQuery.CustomWpfControls.CheckedEntity> checkedEntities, DataModel model)
        {
            // The root entity itself gets no node; its direct members start with a null parent.
            AddEntities(model.EntityRoot, null, checkedEntities);
        }

        private static void AddEntities(DataModel.Entity parent, Korzh.EasyQuery.CustomWpfControls.CheckedEntity ce, IList<Korzh.EasyQuery.CustomWpfControls.CheckedEntity> list)
        {
            // Unlike the Fill methods, this skips only sub-entities with IsEmpty true. It adds
            // every attribute with no flag test, and adds sub-entities before attributes.
            foreach (var se in parent.SubEntities.Where(e => !e.IsEmpty))
            {
                var newCe = new Korzh.EasyQuery.CustomWpfControls.CheckedEntity(ce, se);
                list.Add(newCe);
                // Passing newCe and its Children list makes the CheckedEntity nesting follow the
                // model's entity nesting.
                AddEntities(se, newCe, newCe.Children);
            }
            foreach (var a in parent.Attributes)
            {
                list.Add(new Korzh.EasyQuery.CustomWpfControls.CheckedEntity(ce, a));
            }
        }
    }
}
