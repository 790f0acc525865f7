/*
 * WinForms control that paints a font preview by handing its Graphics and the selected font's E
 * value to the printer's DialogPreview. Until both Printer and SelectedFont are set, only the base
 * painting happens. Setting either property does not repaint, so the owner must call Refresh
 * afterwards.
 */
using System.Windows.Forms;
using SolmeLin.Core.Print;

namespace SolmeLin.Shell.Dialogs.Print
{
    public class PrintFontPreview : UserControl
    {
        private SamPrinter printer;
        private FontEx selectedfont;

        public PrintFontPreview() : base()
        {
            printer = null;
            selectedfont = null;
            // Both scrollbars are turned on, so a preview larger than the control can be scrolled.
            HScroll = true;
            VScroll = true;
        }

        public SamPrinter Printer
        {
            get { return printer; }
            set { printer = value; } 
        }

        public FontEx SelectedFont
        {
            get { return selectedfont; }
            set { selectedfont = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (printer != null && selectedfont != null)
            { printer.DialogPreview(e.Graphics, selectedfont.E); }
        }
    }
}
