/*
 * Builds, in code, the layout shared by preview views. A read-only rich-text annotation fills the
 * view. A strip docked at the top holds a left-docked button panel with one check button and a
 * left-docked border panel. The parts are protected fields, so derived views can add controls to
 * these panels after this constructor has run.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Common layout of the preview views: the annotation text at the bottom and, above it, the
    /// strip with the view buttons, a thin border and the file list the derived view adds.
    /// </summary>
    public class BasePreview : ProcessorView
    {
        protected PanelControl pnlAnnotation;
        protected RichEditControl rtxtAnnotation;
        protected PanelControl pnlFilesAndButtons;
        protected PanelControl pnlButtons;
        protected PanelControl pnlVerticalBorder;
        protected CheckButton btnBusinessObject;

        public BasePreview()
        {
            pnlAnnotation = new PanelControl();
            rtxtAnnotation = new RichEditControl();
            pnlFilesAndButtons = new PanelControl();
            pnlButtons = new PanelControl();
            pnlVerticalBorder = new PanelControl();
            btnBusinessObject = new CheckButton();

            // Layout is suspended on each container while docking and children are set. It is
            // resumed with false, so no layout pass is forced for each intermediate change.
            pnlAnnotation.SuspendLayout();
            pnlFilesAndButtons.SuspendLayout();
            pnlButtons.SuspendLayout();
            SuspendLayout();

            rtxtAnnotation.Name = "rtxtAnnotation";
            rtxtAnnotation.Dock = DockStyle.Fill;
            rtxtAnnotation.ReadOnly = true;

            pnlAnnotation.Name = "pnlAnnotation";
            pnlAnnotation.Dock = DockStyle.Fill;
            pnlAnnotation.Controls.Add(rtxtAnnotation);

            btnBusinessObject.Name = "btnBusinessObject";
            btnBusinessObject.Dock = DockStyle.Top;

            pnlButtons.Name = "pnlButtons";
            pnlButtons.Dock = DockStyle.Left;
            pnlButtons.Controls.Add(btnBusinessObject);

            pnlVerticalBorder.Name = "pnlVerticalBorder";
            pnlVerticalBorder.Dock = DockStyle.Left;

            pnlFilesAndButtons.Name = "pnlFilesAndButtons";
            pnlFilesAndButtons.Dock = DockStyle.Top;
            // Docking runs from the last-added child back to the first. pnlButtons, added last,
            // takes the left edge, and pnlVerticalBorder sits to its right.
            pnlFilesAndButtons.Controls.Add(pnlVerticalBorder);
            pnlFilesAndButtons.Controls.Add(pnlButtons);

            // pnlAnnotation is added before the top strip, so the strip docks first and the Fill
            // annotation takes only the space left below it.
            Controls.Add(pnlAnnotation);
            Controls.Add(pnlFilesAndButtons);

            pnlButtons.ResumeLayout(false);
            pnlFilesAndButtons.ResumeLayout(false);
            pnlAnnotation.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
