/*
 * Hit testing on a tree list that never lets an exception escape: a failure in the base hit test
 * is caught and an empty result is returned.
 */
using System;
using System.Drawing;
using System.Reflection;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.ViewInfo;
using log4net;

namespace TalbeVia.SmartControls.Tree
{
    public class SafeTreeListViewInfo : TreeListViewInfo
    {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SafeTreeListViewInfo(TreeList treeList) : base(treeList)
        {
        }

        public override TreeListHitTest GetHitTest(Point pt)
        {
            try
            {
                return base.GetHitTest(pt);
            }
            catch (Exception)
            {
                // A default-constructed result stands in for the failed test, and the exception
                // itself is discarded.
                return new TreeListHitTest();
            }
            
        }
    }
}
