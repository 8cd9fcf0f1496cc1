/*
 * Builds an A4 payslip as a Syncfusion DocIO Word document and returns it as a PDF in a memory
 * stream. The caller sets the public properties and then calls genPdf, which runs
 * writeAndGetPayslip. That method registers two named paragraph styles, then appends to one
 * section, in order, a borderless header grid, a five-column item table with totals and net rows,
 * and a four-column grid of bases. Column indices and widths come from the paired constants, most
 * labels come from Translation resources, and text is Arial at size 10. Amounts are written with
 * the N2 format.
 */
using PelneRix.RemoteComponents.Payslip;
using PelneRix.Utils;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocIORenderer;
using Syncfusion.Pdf;
using System;
using System.IO;
using BeldaLor;

namespace BeldaLor.FileGenerators.Payslip
{
    public class PayslipFileGenerator
    {

        /// <summary>
        /// Written into the right-hand cell of the header's second row. It starts as an empty
        /// string, while the other text properties start null.
        /// </summary>
        public string employerAddress { get; set; } = "";
   
 
        /// <summary>
        /// Point size for table text, header lines and the amounts caption; the title and the
        /// period use 20 instead.
        /// </summary>
        private const float TEXT_FONT_SIZE = 10f;
        private const float BORDER_WIDTH = 0.5f;
        /// <summary>
        /// Widths of the five item columns, which add up to 550. They are set on the title row and
        /// on each item row so the columns line up.
        /// </summary>
        private const int ID_WIDTH = 45;
        private const int DESCRIPTION_WIDTH = 250;
        private const int QUANTITY_WIDTH = 45;
        private const int EARNING_WIDTH = 105;
        private const int DISCOUNT_WIDTH = 105;
        /// <summary>
        /// Column indices 0 to 4 of the item table, in the same order as the width constants;
        /// getTable creates exactly five columns.
        /// </summary>
        private const int ID_COL = 0;
        private const int DESCRIPTION_COL = 1;
        private const int QUANTITY_COL = 2;
        private const int EARNING_COL = 3;
        private const int DISCOUNT_COL = 4;
        private const string FONT_NAME = "Arial";


        /// <summary>
        /// Supplies the period shown in the title, plus the totals and the net amount. The totals
        /// are printed as given, not summed from the items.
        /// </summary>
        public PayslipAvailableDate dateInfo { get; set; }
        public String employeeName { get; set; }
        public String employeeJob { get; set; }
        public String employerName { get; set; }
        public String employerLegalNumber { get; set; }
        /// <summary>
        /// Its values list sets the item table's row count and its basis list fills the bases grid.
        /// Both lists must be non-null before genPdf is called.
        /// </summary>
        public PayslipInfo payslipInfo { get; set; }
        /// <summary>
        /// Renders the built Word document to PDF and disposes the renderer and the Word document.
        /// It then saves the PDF into a new memory stream that the caller takes ownership of.
        /// </summary>
        public MemoryStream genPdf()
        {
            WordDocument docx = writeAndGetPayslip();
            DocIORenderer renderer = new DocIORenderer();
            PdfDocument pdfDocument = renderer.ConvertToPDF(docx);
            renderer.Dispose();
            docx.Dispose();

            MemoryStream pdfStream = new MemoryStream();
            pdfDocument.Save((Stream)pdfStream);

            return pdfStream;
        }

        /// <summary>
        /// Registers the style named "TableValues", which getTableValueCellParagraph applies by
        /// name. It must therefore exist before any table paragraph is created.
        /// </summary>
        private IWParagraphStyle setTableValuesStyle(WordDocument pDocument)
        {
            IWParagraphStyle style = pDocument.AddParagraphStyle("TableValues");
            style.CharacterFormat.FontName = FONT_NAME;
            style.CharacterFormat.FontSize = TEXT_FONT_SIZE;
            return style;
        }

        /// <summary>
        /// Same font settings as the table style plus a line spacing of 15, registered as
        /// "HeaderValues" for getHeaderParagraph.
        /// </summary>
        private IWParagraphStyle setHeaderTextStyle(WordDocument pDocument)
        {
            IWParagraphStyle style = pDocument.AddParagraphStyle("HeaderValues");
            style.CharacterFormat.FontName = FONT_NAME;
            style.CharacterFormat.FontSize = TEXT_FONT_SIZE;
            style.ParagraphFormat.LineSpacing = 15;

            return style;
        }

        /// <summary>
        /// Each call appends a new paragraph to the cell, so two calls on one cell stack two lines,
        /// as the bases grid does for description and value.
        /// </summary>
        private IWParagraph getTableValueCellParagraph(WTableRow pRow, int pColIdx)
        {
            IWParagraph paragraph = ((WTextBody)pRow.Cells[pColIdx]).AddParagraph();
            paragraph.ApplyStyle("TableValues");
            return paragraph;
        }

        private IWParagraph getHeaderParagraph(WTableCell pCell)
        {
            IWParagraph paragraph = ((WTextBody)pCell).AddParagraph();
            paragraph.ApplyStyle("HeaderValues");
            return paragraph;
        }

        /// <summary>
        /// Centres every cell of the row vertically; it is used on the title row, on each item row
        /// and on both totals rows.
        /// </summary>
        private void setCellAlignment(WTableRow pRow)
        {
            foreach (WTableCell cell in pRow.Cells)
            {
                cell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
            }
        }

        /// <summary>
        /// Order matters here: both styles are registered before any paragraph applies them, and
        /// elements appear in the section in the order they are written.
        /// </summary>
        private WordDocument writeAndGetPayslip()
        {
            WordDocument document = new WordDocument();
            setTableValuesStyle(document);
            setHeaderTextStyle(document);
            IWSection section = document.AddSection();
            section.PageSetup.Margins.All = 20;
            section.PageSetup.PageSize = PageSize.A4;
            writeHeader(section);
            writeValuesTable(section);
            // The empty paragraph between the item table and the bases grid keeps them as two
            // separate tables with a blank line between them.
            section.AddParagraph();
            writeBasesTable(section);
            return document;
        }

        /// <summary>
        /// Fills a 3x2 grid. Row 0 holds the title and the month/year period, row 1 the employer
        /// name and legal number on the left with the address on the right, and row 2 the employee
        /// name and job. It then adds a bold centred caption paragraph.
        /// </summary>
        private void writeHeader(IWSection pSection)
        {
            IWTable headerTable = getHeaderTable(pSection);
            // Both columns start equally wide, so twice the first width is the row total. The
            // first column is fixed at 450 and the second gets the rest: if each starts at 280,
            // the total is 560 and the right column becomes 110.
            float colSum = headerTable[0, 0].Width * 2;
            headerTable[0, 0].Width = 450;
            colSum -= headerTable[0, 0].Width;
            headerTable[0, 1].Width = colSum;
            IWParagraph cell = getHeaderParagraph(headerTable[0, 0]);
            cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            IWTextRange text = cell.AppendText(Translation.getValueFromResource("PayslipPdfTitle"));
            text.CharacterFormat.FontSize = 20f;
            text.CharacterFormat.Bold = true;

            cell = getHeaderParagraph(headerTable[0, 1]);
            cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            // Needs dateInfo to be set; the period prints as a two-digit month, a slash and a
            // four-digit year.
            text = cell.AppendText(dateInfo.date.ToString("MM/yyyy"));
            text.CharacterFormat.FontSize = 20f;

            cell = getHeaderParagraph(headerTable[1, 0]);
            cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            cell.AppendText(employerName);

            // A second paragraph in the same cell, so the legal number appears on the line below
            // the employer name.
            cell = getHeaderParagraph(headerTable[1, 0]);
            cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            cell.AppendText(employerLegalNumber);

            cell = getHeaderParagraph(headerTable[1, 1]);
            cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cell.AppendText(employerAddress);

            cell = getHeaderParagraph(headerTable[2, 0]);
            cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            cell.AppendText(employeeName);

            cell = getHeaderParagraph(headerTable[2, 1]);
            cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cell.AppendText(employeeJob);

            // Added to the section after the header table, so this caption sits between the header
            // and the item table.
            IWParagraph emptyParagraph = pSection.AddParagraph();
            emptyParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            text = emptyParagraph.AppendText(Translation.getValueFromResource("PayslipPdfAmountsHeader"));
            text.CharacterFormat.FontSize = TEXT_FONT_SIZE;
            text.CharacterFormat.Bold = true;
            text.CharacterFormat.FontName = FONT_NAME;
        }

        /// <summary>
        /// Builds the item table and styles row 0 as a grey header row, which Word repeats on each
        /// page. All five cells get left borders and the last also gets a right border, then the
        /// localized column titles are written before fillTable adds the items and totals.
        /// </summary>
        private void writeValuesTable(IWSection pSection)
        {
            IWTable table = getTable(pSection);

            WTableRow row = table.Rows[0];
            row.Height = 20;
            row.IsHeader = true;

            foreach (WTableCell cell in row.Cells)
            {
                cell.CellFormat.BackColor = Syncfusion.Drawing.Color.LightGray;
            }

            setCellAlignment(row);

            // Paired arrays: the i-th column index gets the i-th width, so both must stay in the
            // same order.
            int[] splittedCellsIdxs = { ID_COL, DESCRIPTION_COL, QUANTITY_COL, EARNING_COL, DISCOUNT_COL };
            int[] columWidths = { ID_WIDTH, DESCRIPTION_WIDTH, QUANTITY_WIDTH, EARNING_WIDTH, DISCOUNT_WIDTH };
            for (int i = 0; i < splittedCellsIdxs.Length; i++)
            {
                row.Cells[splittedCellsIdxs[i]].Width = columWidths[i];
                row.Cells[splittedCellsIdxs[i]].CellFormat.Borders.Left.Color = Syncfusion.Drawing.Color.Black;
                row.Cells[splittedCellsIdxs[i]].CellFormat.Borders.Left.LineWidth = BORDER_WIDTH;
            }
            
            // Only the discount cell gets a right border, which closes the outer edge; the inner
            // edges come from each next cell's left border.
            row.Cells[DISCOUNT_COL].CellFormat.Borders.Right.Color = Syncfusion.Drawing.Color.Black;
            row.Cells[DISCOUNT_COL].CellFormat.Borders.Right.LineWidth = BORDER_WIDTH;

            IWParagraph cellParagraph = getTableValueCellParagraph(row, ID_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            cellParagraph.AppendText(Translation.getValueFromResource("PayslipIdHeader"));

            cellParagraph = getTableValueCellParagraph(row, DESCRIPTION_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
            cellParagraph.AppendText(Translation.getValueFromResource("PayslipDescriptionHeader"));

            cellParagraph = getTableValueCellParagraph(row, QUANTITY_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cellParagraph.AppendText(Translation.getValueFromResource("PayslipQtdHeader"));

            cellParagraph = getTableValueCellParagraph(row, EARNING_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cellParagraph.AppendText(Translation.getValueFromResource("PayslipEarningHeader"));

            cellParagraph = getTableValueCellParagraph(row, DISCOUNT_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cellParagraph.AppendText(Translation.getValueFromResource("PayslipDiscountHeader"));

            fillTable(table);

        }

        private IWTable getHeaderTable(IWSection pSection)
        {
            IWTable table = pSection.AddTable();
            table.TableFormat.Borders.Color = Syncfusion.Drawing.Color.Transparent;
            table.TableFormat.Paddings.Left = 5;
            table.TableFormat.Paddings.Right = 5;
            table.TableFormat.HorizontalAlignment = RowAlignment.Center;
            table.TableFormat.Borders.Horizontal.LineWidth = 0;
            table.TableFormat.Borders.Horizontal.Color = Syncfusion.Drawing.Color.Transparent;
            table.TableFormat.Borders.Vertical.LineWidth = 0;
            table.TableFormat.Borders.Vertical.Color = Syncfusion.Drawing.Color.Transparent;

            table.ResetCells(3, 2);
            return table;
        }

        /// <summary>
        /// All table-level borders are transparent except the top edge, so the visible lines come
        /// from the per-cell borders set later.
        /// </summary>
        private IWTable getTable(IWSection pSection)
        {

            IWTable table = pSection.AddTable();
            table.TableFormat.Paddings.Left = 5;
            table.TableFormat.Paddings.Right = 5;
            table.TableFormat.HorizontalAlignment = RowAlignment.Center;
            table.TableFormat.Borders.Horizontal.Color = Syncfusion.Drawing.Color.Transparent;
            table.TableFormat.Borders.Vertical.Color = Syncfusion.Drawing.Color.Transparent;
            table.TableFormat.Borders.Color = Syncfusion.Drawing.Color.Transparent;
            table.TableFormat.Borders.Top.Color = Syncfusion.Drawing.Color.Black;
            // One row per value plus one for the column titles. fillTable writes items from row 1,
            // and addTotalsRows appends two more rows after them.
            table.ResetCells(payslipInfo.values.Count + 1, 5);
            return table;
        }

        /// <summary>
        /// Writes the values into rows 1, 2 and so on in list order. A value flagged discount goes
        /// in the discount column, otherwise in the earning column, and the other stays blank. For
        /// example, with three values, rows 1 to 3 are filled and row 3 gets the bottom border.
        /// </summary>
        private void fillTable(IWTable pTable)
        {
            WTableRow lastRow = null;
            int rowIdx = 1;
            foreach (PayslipItemValue itemValue in payslipInfo.values)
            {
                lastRow = pTable.Rows[rowIdx];
                lastRow.Height = 20;

                setCellAlignment(lastRow);

                lastRow.Cells[ID_COL].Width = ID_WIDTH;
                lastRow.Cells[DESCRIPTION_COL].Width = DESCRIPTION_WIDTH;
                lastRow.Cells[QUANTITY_COL].Width = QUANTITY_WIDTH;
                lastRow.Cells[EARNING_COL].Width = EARNING_WIDTH;
                lastRow.Cells[DISCOUNT_COL].Width = DISCOUNT_WIDTH;

                foreach (WTableCell cell in lastRow.Cells)
                {
                    cell.CellFormat.Borders.Left.Color = Syncfusion.Drawing.Color.Black;
                    cell.CellFormat.Borders.Left.LineWidth = BORDER_WIDTH;
                }

                lastRow.Cells[DISCOUNT_COL].CellFormat.Borders.Right.Color = Syncfusion.Drawing.Color.Black;
                lastRow.Cells[DISCOUNT_COL].CellFormat.Borders.Right.LineWidth = BORDER_WIDTH;

                IWParagraph id = getTableValueCellParagraph(lastRow, ID_COL);
                id.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                id.AppendText(itemValue.id.ToString());

                IWParagraph description = getTableValueCellParagraph(lastRow, DESCRIPTION_COL);
                description.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Left;
                description.AppendText(itemValue.description);

                IWParagraph qty = getTableValueCellParagraph(lastRow, QUANTITY_COL);
                qty.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
                // Quantity and value are formatted with App.currentCultureInfo, so digit grouping
                // and decimal separators follow that culture.
                qty.AppendText(itemValue.qty.ToString("N2", App.currentCultureInfo));

                IWParagraph value = getTableValueCellParagraph(lastRow, itemValue.discount ? DISCOUNT_COL : EARNING_COL);
                value.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
                value.AppendText(itemValue.value.ToString("N2", App.currentCultureInfo));

                rowIdx++;
            }

            // lastRow stays null when there are no values; then no bottom border is drawn and the
            // totals follow the title row directly.
            if (lastRow != null)
            {
                foreach (WTableCell cell in lastRow.Cells)
                {
                    cell.CellFormat.Borders.Bottom.Color = Syncfusion.Drawing.Color.Black;
                    cell.CellFormat.Borders.Bottom.LineWidth = BORDER_WIDTH;
                }
            }

            addTotalsRows(pTable);
        }

        /// <summary>
        /// Appends two rows. The totals row holds the label in the quantity column and dateInfo's
        /// total earnings and discounts under their columns. The net row merges the quantity and
        /// earning cells for its label and puts the net amount in the discount cell.
        /// </summary>
        private void addTotalsRows(IWTable pTable)
        {
            WTableRow lastRow = pTable.AddRow();

            setCellAlignment(lastRow);

            // Making the new row's left and bottom borders transparent leaves columns 0 and 1
            // unframed; the helper below re-borders only columns 2 to 4.
            foreach (WTableCell cell in lastRow.Cells)
            {
                cell.CellFormat.Borders.Left.Color = Syncfusion.Drawing.Color.Transparent;
                cell.CellFormat.Borders.Bottom.Color = Syncfusion.Drawing.Color.Transparent;
            }

            // Must run right after AddRow, because the helper edits pTable.LastRow.
            setEarningAndDiscountsTotalBorders(pTable);

            IWParagraph cellParagraph = getTableValueCellParagraph(lastRow, QUANTITY_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cellParagraph.AppendText(Translation.getValueFromResource("PayslipPdfTotalsHeader"));

            cellParagraph = getTableValueCellParagraph(lastRow, EARNING_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            // The totals and the net amount use ToString("N2") with no culture argument, so they
            // follow the thread's current culture.
            cellParagraph.AppendText(dateInfo.totalEarnings.ToString("N2"));

            cellParagraph = getTableValueCellParagraph(lastRow, DISCOUNT_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cellParagraph.AppendText(dateInfo.totalDiscounts.ToString("N2"));

            lastRow = pTable.AddRow();
            setCellAlignment(lastRow);
            // Rows.Count - 1 is the row just added; merging columns 2 and 3 gives the net label
            // one wider cell.
            pTable.ApplyHorizontalMerge(pTable.Rows.Count - 1, QUANTITY_COL, EARNING_COL);
            setNetAmountBorders(pTable);
            
            cellParagraph = getTableValueCellParagraph(lastRow, QUANTITY_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cellParagraph.AppendText(Translation.getValueFromResource("PayslipNetTotal"));

            cellParagraph = getTableValueCellParagraph(lastRow, DISCOUNT_COL);
            cellParagraph.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Right;
            cellParagraph.AppendText(dateInfo.netAmount.ToString("N2"));


        }

        /// <summary>
        /// Gives the net row's quantity cell, which holds the merged label, and its discount cell
        /// left and bottom borders. It acts on LastRow, so it must follow the AddRow for that row.
        /// </summary>
        private void setNetAmountBorders(IWTable pTable)
        {
            int[] col2Editidx = { QUANTITY_COL, DISCOUNT_COL };
            WTableRow lastRow = pTable.LastRow;
            foreach (int i in col2Editidx)
            {
                lastRow.Cells[i].CellFormat.Borders.Left.Color = Syncfusion.Drawing.Color.Black;
                lastRow.Cells[i].CellFormat.Borders.Left.LineWidth = BORDER_WIDTH;
                lastRow.Cells[i].CellFormat.Borders.Bottom.Color = Syncfusion.Drawing.Color.Black;
                lastRow.Cells[i].CellFormat.Borders.Bottom.LineWidth = BORDER_WIDTH;
            }
        }

        /// <summary>
        /// Frames the last row's quantity, earning and discount cells with top, bottom and left
        /// borders, and closes the right edge of the discount cell.
        /// </summary>
        private void setEarningAndDiscountsTotalBorders(IWTable pTable)
        {
            int[] colidxs = { QUANTITY_COL, EARNING_COL, DISCOUNT_COL };
            WTableRow lastRow = pTable.LastRow;
            foreach (int i in colidxs)
            {
                lastRow.Cells[i].CellFormat.Borders.Top.Color = Syncfusion.Drawing.Color.Black;
                lastRow.Cells[i].CellFormat.Borders.Top.LineWidth = BORDER_WIDTH;
                lastRow.Cells[i].CellFormat.Borders.Bottom.Color = Syncfusion.Drawing.Color.Black;
                lastRow.Cells[i].CellFormat.Borders.Bottom.LineWidth = BORDER_WIDTH;
                lastRow.Cells[i].CellFormat.Borders.Left.Color = Syncfusion.Drawing.Color.Black;
                lastRow.Cells[i].CellFormat.Borders.Left.LineWidth = BORDER_WIDTH;
            }
            lastRow.Cells[DISCOUNT_COL].CellFormat.Borders.Right.Color = Syncfusion.Drawing.Color.Black;
            lastRow.Cells[DISCOUNT_COL].CellFormat.Borders.Right.LineWidth = BORDER_WIDTH;
        }

        /// <summary>
        /// A four-column grid where only the horizontal borders are hidden.
        /// </summary>
        private IWTable getBasesTable(IWSection pSection)
        {

            IWTable table = pSection.AddTable();
            table.TableFormat.Paddings.Left = 5;
            table.TableFormat.Paddings.Right = 5;
            table.TableFormat.HorizontalAlignment = RowAlignment.Center;
            table.TableFormat.Borders.Horizontal.LineWidth = 0;
            table.TableFormat.Borders.Horizontal.Color = Syncfusion.Drawing.Color.Transparent;
            int numRows = 1;
            // When there are more than four bases there is one row per group of four, the last
            // one partly filled, so 9 bases give 3 rows. Four or fewer give 1 row.
            if (payslipInfo.basis.Count > 4)
            {
                numRows = (payslipInfo.basis.Count + 3) / 4;
            }
            // The rows must reach index (Count - 1) / 4, which is the highest row
            // writeBasesTable's loop uses.
            table.ResetCells(numRows, 4);
            return table;
        }

        /// <summary>
        /// Nothing is drawn when there are no bases. Each basis fills one cell, four to a row, with
        /// a description paragraph followed by a value paragraph.
        /// </summary>
        private void writeBasesTable(IWSection pSection)
        {
            if (payslipInfo.basis.Count > 0)
            {
                IWTable table = getBasesTable(pSection);
                WTableRow row = table.Rows[0];

                IWParagraph cell = getTableValueCellParagraph(row, 0);
                cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                cell.AppendText(payslipInfo.basis[0].description);

                IWParagraph idxValue = getTableValueCellParagraph(row, 0);
                idxValue.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                idxValue.AppendText(payslipInfo.basis[0].value.ToString("N2"));

                // Each early return stops before touching a cell that has no basis; with 2 bases,
                // only columns 0 and 1 of row 0 are filled.
                if (payslipInfo.basis.Count <= 1)
                    return;

                cell = getTableValueCellParagraph(row, 1);
                cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                cell.AppendText(payslipInfo.basis[1].description);

                idxValue = getTableValueCellParagraph(row, 1);
                idxValue.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                idxValue.AppendText(payslipInfo.basis[1].value.ToString("N2"));

                if (payslipInfo.basis.Count <= 2)
                    return;

                cell = getTableValueCellParagraph(row, 2);
                cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                cell.AppendText(payslipInfo.basis[2].description);

                idxValue = getTableValueCellParagraph(row, 2);
                idxValue.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                idxValue.AppendText(payslipInfo.basis[2].value.ToString("N2"));

                if (payslipInfo.basis.Count <= 3)
                    return;

                cell = getTableValueCellParagraph(row, 3);
                cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                cell.AppendText(payslipInfo.basis[3].description);

                idxValue = getTableValueCellParagraph(row, 3);
                idxValue.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                idxValue.AppendText(payslipInfo.basis[3].value.ToString("N2"));

                // Bases after the fourth go to row i / 4 and column i % 4. For example, the tenth
                // basis (i = 9) lands in row 2, column 1, which exists because 10 bases give 3
                // rows.
                for (int i = 4; i < payslipInfo.basis.Count; i++)
                {
                    row = table.Rows[i / 4];

                    cell = getTableValueCellParagraph(row, i % 4);
                    cell.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                    cell.AppendText(payslipInfo.basis[i].description);

                    idxValue = getTableValueCellParagraph(row, i % 4);
                    idxValue.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
                    idxValue.AppendText(payslipInfo.basis[i].value.ToString("N2"));
                }
            }
        }
    }
}
