/*
 * Walks a catalog tree kept as a flat list of categories, finding each category by its path. It
 * reads the catalog XML of each matched category for view selector items. A category with at least
 * one recognised item becomes a SelectorModel, which is added to the shared collection through the
 * dispatcher. The walk then recurses into that category's child paths.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Selvivik.CommonControls.Model
{
    public static class BICategoryExtensions
    {
        /// <summary>
        /// For each of the given catalog paths found in the loaded categories, and then for the
        /// items under it, adds one SelectorModel holding the view selector items of the item's
        /// catalog XML. Items without a view selector add nothing. Column selectors are not taken
        /// here: their options need the page's client state for a reload URL.
        /// </summary>
        public static void GetSelectors(this List<BICategory> categories, List<string> childItems, SelectorModelCollection selectors)
        {
            // A null path list is read as empty, which also ends the recursion at categories whose
            // childItems is null.
            foreach (string childPath in childItems ?? new List<string>())
            {
                // Only the first category with exactly this path is used; a path with no category
                // is skipped, and nothing under it is visited.
                BICategory category = categories.FirstOrDefault(c => c.path == childPath);
                if (category == null)
                {
                    continue;
                }
                ViewSelectorCollection views = new ViewSelectorCollection();
                if (!string.IsNullOrEmpty(category.catalogObject))
                {
                    // A parse or lookup error is logged and only stops this category's scan;
                    // selectors found before it are kept, and the recursion below still runs.
                    try
                    {
                        XDocument document = XDocument.Parse(category.catalogObject);
                        // Elements and attributes are matched by local name, so the XML's
                        // namespace prefixes make no difference.
                        foreach (XElement view in document.Descendants().Where(e => e.Name.LocalName == "view"))
                        {
                            XAttribute type = view.Attributes().FirstOrDefault(a => a.Name.LocalName == "type");
                            // The type is trimmed and lowercased before the suffix test, so "
                            // saw:ViewSelector " passes.
                            if (type == null || !type.Value.Trim().ToLower().EndsWith("viewselector"))
                            {
                                continue;
                            }
                            foreach (XElement viewItem in view.Descendants().Where(e => e.Name.LocalName == "viewItem" && e.Attribute("name") != null))
                            {
                                ViewSelector viewSelector = new ViewSelector();
                                viewSelector.Id = viewItem.Attribute("name").Value;
                                viewSelector.ViewName = viewSelector.Id;
                                // The part of the name before the first "!" is looked up by enum
                                // description; for "a!b" that is "a", and for "!b" empty entries
                                // are dropped, giving "b". Items that come back NONE are left out.
                                viewSelector.ViewSelector_Type = EnumHelper.GetEnumValueFromDescription<ViewSelectorType>(viewSelector.Id.Split(new string[] { "!" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault());
                                if (viewSelector.ViewSelector_Type != ViewSelectorType.NONE)
                                {
                                    // The label is the enum member's name, not the item's name.
                                    viewSelector.Label = viewSelector.ViewSelector_Type.ToString();
                                    views.Add(viewSelector);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                if (views.Count > 0)
                {
                    // Id is the collection's count when the model is built, e.g. 2 when two
                    // selectors are already in it.
                    SelectorModel selector = new SelectorModel() { Id = selectors.Count, Report_Name = category.name, ViewSelector_Collection = views };
                    ApplicationDispatcher.Instance.Dispatch(() => { selectors.Add(selector); });
                }
                // Children are visited whether or not this category had selectors.
                categories.GetSelectors(category.childItems, selectors);
            }
        }
    }
}
