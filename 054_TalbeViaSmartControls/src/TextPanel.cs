/*
 * Shows a strip with a caption label and an optional arrow image, and re-raises clicks, double
 * clicks and mouse button presses from the panel or either child through public delegate fields,
 * with the panel as sender. Callers set the caption through Text and the arrow through PanelImage
 * and PanelImageVisibility, and may tag the panel with Index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using System.Drawing.Drawing2D;

namespace TalbeVia.SmartControls
{
    public partial class TextPanel : Panel
    {
        private int index;
        /// <summary>
        /// Plain delegate fields, not events; each handler below invokes its field only when
        /// non-null, so an unset field just drops that notification.
        /// </summary>
        public EventHandler PanelClick;
        public EventHandler PanelDoubleClick;
        public MouseEventHandler PanelMouseDown;
        public MouseEventHandler PanelMouseUp;

        public TextPanel()
        {
            InitializeComponent();

            imgArrow.Visible = false;

            // The same handler is attached to the panel and both children, so a click anywhere on
            // the strip reaches PanelClick.
            this.Click += new EventHandler(TextPanel_Click);
            lblText.Click += new EventHandler(TextPanel_Click);
            imgArrow.Click += new EventHandler(TextPanel_Click);
            
            this.DoubleClick += new EventHandler(TextPanel_DoubleClick);
            lblText.DoubleClick += new EventHandler(TextPanel_DoubleClick);
            imgArrow.DoubleClick += new EventHandler(TextPanel_DoubleClick);

            this.MouseDown += new MouseEventHandler(TextPanel_MouseDown);
            lblText.MouseDown += new MouseEventHandler(TextPanel_MouseDown);
            imgArrow.MouseDown += new MouseEventHandler(TextPanel_MouseDown);

            this.MouseUp += new MouseEventHandler(TextPanel_MouseUp);
            lblText.MouseUp += new MouseEventHandler(TextPanel_MouseUp);
            imgArrow.MouseUp += new MouseEventHandler(TextPanel_MouseUp);

        }

        private void TextPanel_MouseUp(object sender, MouseEventArgs e)
        {
            if (PanelMouseUp != null)
                PanelMouseUp(FindPanel(sender), e);
        }

        private void TextPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (PanelMouseDown != null)
                PanelMouseDown(FindPanel(sender), e);
        }

        private void TextPanel_DoubleClick(object sender, EventArgs e)
        {
            if (PanelDoubleClick != null)
                PanelDoubleClick(FindPanel(sender), e);
        }

        private void TextPanel_Click(object sender, EventArgs e)
        {
            if (PanelClick != null)
                PanelClick(FindPanel(sender), e);
        }

        /// <summary>
        /// Maps a Label or PictureBox sender to its parent; because handlers are attached only to
        /// this panel and its two children, the result is this panel in every wired case.
        /// </summary>
        private object FindPanel(object sender)
        {
            object result = sender;
            if (sender is Label)
            {
                result = (sender as Label).Parent;
            }
            if (sender is PictureBox)
            {
                result = (sender as PictureBox).Parent;
            }
            return result;
        }

        /// <summary>
        /// Declared with new, so code holding the object as a Panel or Control reads the base Text,
        /// not the label.
        /// </summary>
        public new string Text
        {
            get { return lblText.Text; }
            set { lblText.Text = value; }
        }

        public Image PanelImage
        {
            set { imgArrow.Image = value; }
        }

        public bool PanelImageVisibility
        {
            set 
            { 
                imgArrow.Visible = value;

                // Near the right edge and about mid-height: at the default 150×19 size the arrow
                // lands at (140, 6). This is computed only here, so a later resize does not move
                // it.
                imgArrow.Location = new Point(Width - 10, Height / 2 - 3);
            }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }
    }
}
