/*
 * Copies captions and widths from a schema provider onto the tree list columns whose names match
 * its attributes. Attributes with no column of that name are skipped, and columns the schema does
 * not mention keep their current settings.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls.Controllers;
using VisualProcessor = TalbeVia.VisualControls.Processors;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls
{
    ///<summary>
    ///Класс-процессор для обработки схемы грида и дерева
    ///</summary>
    public class DisplaySchemaProcessor
    {
        public void ApplySchemaToTreeList(ISchemaProvider schemaProvider,TreeList treeList)
        {
            foreach (AttributeInfo ai in schemaProvider)
            {
                TreeListColumn tlc = treeList.Columns[ai.Name];
                if(tlc!=null)
                {
                    tlc.Caption = ai.Caption;
                    // A width of 0 means no width is stored, so the column is sized to its content
                    // with BestFit instead.
                    if (ai.Width!=0)
                    {
                        tlc.Width = ai.Width;
                    }
                    else
                    {
                        tlc.BestFit();
                    }                 
                }
            }
        }
    }
}
