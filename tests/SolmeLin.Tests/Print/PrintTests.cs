using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Core.Print;
using SolmeLin.Device;
using Xunit;

namespace SolmeLin.Tests.Print
{
    public class PrintTests
    {
        /// <summary>Two diagrams, a function block and a Modbus table.</summary>
        private static ProjectModel SmallProject()
        {
            var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            var net = project.MainDiagram.Children[0];
            net.Add(LadderUnitModel.Parse(net, "LD X0"));
            var mov = LadderUnitModel.Parse(net, "MOV D0 D1");
            mov.X = 1;
            net.Add(mov);
            project.Diagrams.Add(new LadderDiagramModel(project, "Sub", false));
            project.FuncBlocks.Add(new FuncBlockModel(project, "FB", "void add(int a, int b)\n{\n\ta = a + b;\n}\n", false));
            var mb = new ModbusModel(project.Modbus, "MB");
            mb.Children.Add(new ModbusItem(mb) { SlaveID = "1", SlaveRegister = "100", SlaveCount = "2", MasteRegister = "D0" });
            project.Modbus.Children.Add(mb);
            return project;
        }

        /// <summary>Prints through the printer's own page handler onto preview bitmaps; returns the pages.</summary>
        private static int Print(SamPrinter printer, Action<PrintPageEventArgs> onpage = null)
        {
            // The preview controller renders pages into images, so no printer is needed.
            printer.PrDoc.PrintController = new PreviewPrintController();
            int pages = 0;
            // The counter is added after the printer's own page handler, so it runs once per page
            // actually produced.
            printer.PrDoc.PrintPage += (s, e) => { pages++; onpage?.Invoke(e); };
            printer.PrDoc.Print();
            return pages;
        }

        private static int PageOf(SamPrinter printer, object data)
        {
            // Page numbers start at 1. First throws if no label is bound to the data.
            return printer.Labels.First(l => data.Equals(l.DataContext)).Page;
        }

        [Fact]
        public void Document_PrintsEverySection_WithContentsPagesFromTheMeasuringPass()
        {
            var project = SmallProject();
            using (var printer = new SamPrinter(project))
            {
                int pages = Print(printer);

                // The page count from the measuring pass must equal the pages the print pass
                // produces.
                Assert.Equal(printer.PageCount, pages);
                // cover, contents, two diagrams, function block, Modbus table, register list, PLC settings
                Assert.True(pages >= 7, pages.ToString());
                // The cover is page 1 and the contents page 2, so the main diagram starts on page
                // 3.
                Assert.Equal(3, PageOf(printer, project.MainDiagram));
                Assert.Equal(4, PageOf(printer, project.Diagrams[1]));
                Assert.Equal(5, PageOf(printer, project.FuncBlocks.Last()));
                Assert.Equal(6, PageOf(printer, project.Modbus.Children[0]));
                Assert.Equal("Demo", printer.PrDoc.DocumentName);
            }
        }

        /// <summary>Prints the project; returns the main diagram's page as PNG bytes.</summary>
        private static byte[] DiagramPage(ProjectModel project)
        {
            using (var printer = new SamPrinter(project))
            using (var ms = new MemoryStream())
            {
                var preview = new PreviewPrintController();
                printer.PrDoc.PrintController = preview;
                printer.PrDoc.Print();
                // Preview images are indexed from 0 and pages from 1.
                preview.GetPreviewPageInfo()[PageOf(printer, project.MainDiagram) - 1].Image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        [Fact]
        public void UnitComment_FromTheRegisterTable_IsPrintedUnderTheUnit()
        {
            var project = SmallProject();
            // The page is rendered without a comment first, as the baseline for comparison.
            byte[] plain = DiagramPage(project);
            project.ValueManager["X0"].Comment = "StartButton";
            LadderUnitModel ld = project.MainDiagram.Children[0].Children.First();
            Assert.Equal("StartButton", ld.CommentableChildren.Single().Comment);
            // A value written as K4X0 also reads the comment stored for X0.
            Assert.Equal("StartButton", new ValueModel(ld, null) { Text = "K4X0" }.Comment);
            Assert.NotEqual(plain, DiagramPage(project));
        }

        [Fact]
        public void LastContactBeforeTheCoil_IsPrinted_WhereverThePageWidthEnds()
        {
            // A row of contacts up to column w and a coil in the last column; the contact at w
            // must show on the page or its continuation, whether or not the coil fits.
            int xmax = SolmeLin.Global.GlobalSetting.LadderXCapacity - 1;
            // Every column from 1 up to one before the coil column is tried.
            for (int w = 1; w < xmax; w++)
            {
                // Two projects differ only in the last contact's operand. If that contact is
                // printed, the page images must differ.
                var pages = new[] { "M" + w, "M" + (w + 100) }.Select(last =>
                {
                    var project = new ProjectModel(null, "Demo", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
                    var net = project.MainDiagram.Children[0];
                    for (int x = 0; x <= w; x++)
                    {
                        var contact = LadderUnitModel.Parse(net, "LD " + (x < w ? "M" + x : last));
                        contact.X = x;
                        net.Add(contact);
                    }
                    var coil = LadderUnitModel.Parse(net, "OUT Y0");
                    coil.X = xmax;
                    net.Add(coil);
                    return DiagramPage(project);
                }).ToArray();
                Assert.False(pages[0].SequenceEqual(pages[1]), "contact at column " + w + " not printed");
            }
        }

        [Fact]
        public void SelectSettings_FollowTheChosenOrder_AndEndAfterTheLast()
        {
            var settings = new PrintSelectSettings();
            var status = new SamPrintStatus();
            var modbus = settings.Items.First(i => i.E == Enum_SamPrintStatus.Prepare_Modbus);
            var diagram = settings.Items.First(i => i.E == Enum_SamPrintStatus.Prepare_Diagram);
            // Clearing and re-adding sets the print order: Modbus first, then the diagram.
            settings.Items.Clear();
            settings.Items.Add(modbus);
            settings.Items.Add(diagram);

            settings.ToFirst(status);
            Assert.Equal(Enum_SamPrintStatus.Prepare_Modbus, status.Phase);
            status.Phase = Enum_SamPrintStatus.Modbus;
            status.Data = "table";
            settings.ToNext(status);
            Assert.Equal(Enum_SamPrintStatus.Prepare_Diagram, status.Phase);
            // Moving to the next section clears Data.
            Assert.Null(status.Data);
            status.Phase = Enum_SamPrintStatus.Network;
            settings.ToNext(status);
            Assert.Equal(Enum_SamPrintStatus.Done, status.Phase);
            settings.Items.Clear();
            // With no items selected, printing goes straight to Done.
            settings.ToFirst(status);
            Assert.Equal(Enum_SamPrintStatus.Done, status.Phase);
        }

        [Fact]
        public void LadderSettings_WalkOnlyTheNetworkRange_ThenTheNextDiagram()
        {
            var project = SmallProject();
            project.MainDiagram.AddNMore(1, 3);
            using (var printer = new SamPrinter(project))
            {
                var item = printer.LdSet.Items[0];
                item.IsNetRange = true;
                item.N0 = 1;
                item.N1 = 2;
                item.Freeze();
                item.N1 = 3;                        // ignored while frozen
                item.Unfreeze();
                var status = new SamPrintStatus();

                Assert.True(printer.LdSet.ToFirst(status));
                Assert.Same(project.MainDiagram, status.Diagram);
                Assert.True(printer.LdSet.ToFirstNetwork(status));
                Assert.Equal(1, status.ItemIndex);
                Assert.True(printer.LdSet.ToNextNetwork(status));
                Assert.Equal(2, status.ItemIndex);
                // The range 1..2 is inclusive, so nothing follows network 2.
                Assert.False(printer.LdSet.ToNextNetwork(status));
                Assert.True(printer.LdSet.ToNext(status));
                Assert.Equal("Sub", status.Diagram.Name);
                // "Sub" is the last diagram, so there is no next one.
                Assert.False(printer.LdSet.ToNext(status));
            }
        }

        [Fact]
        public void FontSettings_SavedGlobally_AreLoadedByTheNextPrinter()
        {
            var project = SmallProject();
            using (var printer = new SamPrinter(project))
            {
                printer.FtSet.SetValue(Enum_PrintFont.Menu_1, new Font(FontFamily.GenericSerif, 20, FontStyle.Bold));
                printer.FtSet.SetValue(Enum_PrintFont.Menu_1, new SolidBrush(Color.Red));
                printer.FtSet.GetEx(Enum_PrintFont.Menu_1).MarginLeft = 12;
                // The saved fonts are global and read back by any printer created later.
                printer.FtSet.SaveGlobal();
            }
            using (var printer = new SamPrinter(project))
            {
                printer.FtSet.GetValue(Enum_PrintFont.Menu_1, out Font f, out Brush b);
                Assert.Equal(20, f.Size);
                Assert.Equal(FontStyle.Bold, f.Style);
                // ARGB values are compared because Color equality also compares names, and
                // Color.Red would not equal an ARGB-built red.
                Assert.Equal(Color.Red.ToArgb(), ((SolidBrush)b).Color.ToArgb());
                Assert.Equal(12, printer.FtSet.GetEx(Enum_PrintFont.Menu_1).MarginLeft);
                Assert.Equal(Enum_PrintFont.Menu_1, printer.FtSet.GetEx(Enum_PrintFont.Menu_1).E);
            }
        }

        [Fact]
        public void LongText_ContinuesOverEveryPageItNeeds()
        {
            var project = SmallProject();
            int lines = 600;
            project.FuncBlocks.Last().Code = string.Join("\n", Enumerable.Range(0, lines).Select(i => "x" + i));
            using (var printer = new SamPrinter(project))
            {
                float lineh = 0, pageh = 0;
                Print(printer, e =>
                {
                    printer.FtSet.GetValue(Enum_PrintFont.Function, out Font f, out Brush b);
                    // Measuring two lines and halving gives the line pitch rather than a single
                    // line's height.
                    lineh = e.Graphics.MeasureString("x\nx", f).Height / 2;
                    pageh = e.MarginBounds.Height;
                });
                // For example, a 900-unit page with 15-unit lines fits 60 lines, so 600 lines need
                // 10 pages. Floor drops a partial line that would not fit.
                int needed = (int)(lines / Math.Floor(pageh / lineh));
                int span = PageOf(printer, project.Modbus.Children[0]) - PageOf(printer, project.FuncBlocks.Last());
                // needed >= 3 makes sure the check covers more than one continuation page.
                Assert.True(span >= needed && needed >= 3, string.Format("{0} pages for {1}", span, needed));
            }
        }

        [Fact]
        public void TableRowOfEmptyStrings_IsDrawn_AndTheJobGoesOn()
        {
            var project = SmallProject();
            var mb = project.Modbus.Children[0];
            // An item with every field left at its default.
            mb.Children.Add(new ModbusItem(mb));
            using (var printer = new SamPrinter(project))
            {
                int pages = Print(printer);
                Assert.Equal(printer.PageCount, pages);
                // The table starts before the last page, so the sections after it were printed
                // too.
                Assert.True(PageOf(printer, project.Modbus.Children[0]) < pages);
            }
        }

        [Fact]
        public void Appendix_PrintsTheWholeTBLTable_AndEveryPolylineShape()
        {
            var project = SmallProject();
            var net = project.MainDiagram.Children[0];
            var tbl = new TBLModel(net) { X = 2, Y = 1 };
            for (int i = 0; i < 150; i++) tbl.Elements.Add(new TBLElement(i) { Freq = "K1000", Number = "K" + i });
            var poly = new POLYLINEModel(net) { X = 2, Y = 2 };
            for (int i = 0; i < 60; i++) poly.Polylines.Add(i % 2 == 0 ? new Polyline(poly, false) : new IntArch(poly));
            // Three rows are needed so that rows 1 and 2 can hold the TBL and POLYLINE units.
            net.RowCount = 3;
            net.Add(tbl);
            net.Add(poly);
            using (var printer = new SamPrinter(project))
            {
                int pages = Print(printer);
                Assert.Equal(printer.PageCount, pages);
                // each instruction starts a page; both run over several pages
                Assert.True(PageOf(printer, poly) - PageOf(printer, tbl) >= 2);
                // The PLC settings section is found by the label whose DataContext is that title
                // string.
                var settings = printer.Labels.First(l => "PLC参数设定".Equals(l.DataContext));
                Assert.True(settings.Page - PageOf(printer, poly) >= 2);
            }
        }
    }
}
