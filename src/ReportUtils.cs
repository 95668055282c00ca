/*
 * Static helpers that walk a report's control tree. Each search descends into the children of a
 * Page or MetaConrol, and into the children of the GridPage inside a GridAddedPage. DoAction also
 * visits grid tables, columns, rows and cells. The collectors match controls by exact type. Name
 * lookup searches either downward from the report or outward from a starting control, level by
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torbetra.Common.ControlModel;

namespace torbetra.Common
{
    public static class ReportUtils
    {
        public static List<BaseControl> GetAllPages(Report report)
        {
            List<BaseControl> pages = new List<BaseControl>();
            GetControls(report.Children, ref pages, new List<Type> { typeof(Page) });
            return pages;
        }

        public static List<BaseControl> GetAllControls(Report report, List<Type> types)
        {
            List<BaseControl> pages = new List<BaseControl>();
            GetControls(report.Children, ref pages, types);
            return pages;
        }

        public static BaseControl GetControlByName(Report report, string name)
        {
            if (report.Name == name)
                return report;
            return GetControlByName(report.Children, name);
        }

        /// <summary>
        /// Returns the first match, depth-first. A control's own name is checked before its
        /// descendants, and its descendants before its later siblings.
        /// </summary>
        private static BaseControl GetControlByName(List<BaseControl> controls, string name)
        {
            BaseControl found = null;
            foreach (BaseControl p in controls)
            {
                if (p.Name == name) return p;
                if (p is Page || p is MetaConrol)
                {
                    found = GetControlByName(p.Children, name);
                }
                if (found != null)
                    return found;
                if (p is GridAddedPage && p.Children.Count >0 && p.Children[0] is GridPage)
                {
                    found = GetControlByName(p.Children[0].Children, name);
                }
                if (found != null)
                    return found;
               
            }
            return found;
        }

        /// <summary>
        /// Поиск элемента по имени.
        /// Начинаем проверку со своего непосредственного родителя и идем вверх до верхнего уровня.
        /// </summary>
        /// <param name="control">Элемент с которого начнется поиск по именам родителей.</param>
        /// <param name="name">Якорь по которому определему что найден искомый элемент.</param>
        /// <param name="upLimit">До какого элемента не выше подниматься поиску.</param>
        public static BaseControl GetControlByNameUp(BaseControl control, string name, BaseControl upLimit)
        {
            // At each level, this searches the parent's children except the one the search came
            // from, then moves up a level. The control must have a parent. For example, with
            // control C on page P under report R, and upLimit R: P's other children are searched
            // first. Then the parent becomes R, the loop ends, and R's own children are never
            // searched.
            BaseControl parent = control.Parent;
            BaseControl requestControl = control;
            do
            {
                var arrayControls = new BaseControl[parent.Children.Count];
                parent.Children.CopyTo(arrayControls);

                var childrenControl = arrayControls.ToList();
                childrenControl.Remove(requestControl);

                var foundSomeControl = GetControlByName(childrenControl, name);
                if (foundSomeControl == null)
                {
                    requestControl = parent;
                    parent = parent.Parent;
                    continue;
                }
                else
                    return foundSomeControl;
                
            } while (parent != upLimit);
            return null;
        }

        private static void GetControls(List<BaseControl> controls, ref List<BaseControl> pages, List<Type> types)
        {
            Type t;
            foreach (BaseControl p in controls)
            {
                // Matching is exact type equality, so a subclass of a listed type is not
                // collected. For example, a GridPage does not count as a Page here.
                t = types.Where(x => x == p.GetType()).FirstOrDefault();
                if (t != null)
                {
                    pages.Add(p);
                }
                if (p is Page || p is MetaConrol)
                    GetControls(p.Children, ref pages, types);
                
                // The GridPage itself is not tested against the type list; only its children are
                // walked.
                if (p is GridAddedPage && p.Children.Count > 0 && p.Children[0] is GridPage)
                {
                    GetControls(p.Children[0].Children, ref pages, types);
                }
            }
        }

        /// <summary>
        /// Runs the action on each control before its contents. A Grid is followed by its columns,
        /// then its rows, then each row's cells.
        /// </summary>
        public static void DoAction(List<BaseControl> ctrls, Action<BaseControl> action)
        {
            foreach (BaseControl c in ctrls)
            {
                action.Invoke(c);
                if (c is Page || c is GridPage || c is MetaConrol || c is GridAddedPage)
                    DoAction(c.Children, action);
                if (c is MetaGrid)
                {
                    DoAction((c as MetaGrid).Tables.ToList<BaseControl>(), action);

                }
                if (c is Grid)
                {
                    DoAction((c as Grid).Columns.ToList<BaseControl>(), action);
                    DoAction((c as Grid).Rows.ToList<BaseControl>(), action);
                    foreach (GridRow row in (c as Grid).Rows)
                    {
                        DoAction(row.Cells.ToList<BaseControl>(), action);
                    }
                }
                if (c is GridAddedRow)
                {
                    DoAction((c as GridAddedRow).Columns.ToList<BaseControl>(), action);
                }
            }
        }

    }
}
