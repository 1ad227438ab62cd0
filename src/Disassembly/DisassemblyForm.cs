/*
 * Exports decoded capture rows to PDF, CSV or PKT files and fills the video-frame and packet-count
 * grids. SaveSelectedLinesToFile and SaveLinesToFile get a file name from GetOutputFileName, turn
 * a row range into record indices and pass it to StartWriteFileThread. That method stores the
 * request in the m_thread* fields, and WriteFileTimerTick runs the matching writer on the next
 * tick. Each writer reports progress through Status and RunStatusLabel and checks m_writeFileAbort
 * between rows or packets; the tick handler then clears the flag and frees the form. The video
 * grid is built from m_frameDisp frame data and frame start times cached by ReInitVideoGrid, the
 * packets grid from m_dphyData.m_packetCounts, and FitGridWidth sizes both.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO; 
using System.Drawing;
//
using iTextSharp.text;
using iTextSharp.text.pdf;
using Font = iTextSharp.text.Font;
using Rectangle = iTextSharp.text.Rectangle;
//
using DPhyDecoderHS;
using BelriTia;
using static DPhyDecoderHS.RPCDefs;

namespace Disassembly
   {
   public partial class DisassemblyForm : Form
      {
      //
      #region write file
      //
      #region get output file name
      public bool GetOutputFileName(
         ref string fn, 
         int fileType
         )
         {
         // A new dialog is made on each call; its filter follows fileType, and any fileType other
         // than 1, 2 or 3 keeps the dialog's default filter.
         SaveFileDialog saveFileDlg = new SaveFileDialog();

         // fileType codes match StartWriteFileThread: 1 is PDF, 2 is CSV, 3 is PKT.
         if (fileType == 1)
            saveFileDlg.Filter = "PDF Files (*.pdf)|*.pdf|All Files (*.*)|*.*";
         else if (fileType == 2)
            saveFileDlg.Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
         else if (fileType == 3)
            saveFileDlg.Filter = "PKT Files (*.pkt)|*.pkt|All Files (*.*)|*.*";

         // Modal, with this form as owner; Cancel or closing the dialog returns false and leaves
         // fn as it was.
         DialogResult dr = saveFileDlg.ShowDialog(this);
         if (dr == DialogResult.OK)
            {
            fn = saveFileDlg.FileName;
            // The extension is appended when missing. EndsWith is case-sensitive here, so a name
            // ending in ".PDF" also gets ".pdf" appended.
            if (fileType == 2)
               {
               if (fn.EndsWith(".csv") == false)
                  fn = fn + ".csv";
               }
            else if (fileType == 1)
               {
               if (fn.EndsWith(".pdf") == false)
                  fn = fn + ".pdf";
               }
            else if (fileType == 3)
               {
               if (fn.EndsWith(".pkt") == false)
                  fn = fn + ".pkt";
               }
            // fn now holds the final name, including any appended extension.
            return true;
            }
         else
            return false;
         }
      #endregion

      #region write selected lines of disassembly to file
      public int SaveSelectedLinesToFile(string fn, int fileType)
         {
         # region get output file name
         // A null fn means the user is asked for a name; a caller that passes a name skips the
         // dialog. Cancel returns -1, while a started write returns 0.
         if (fn == null && GetOutputFileName(ref fn, fileType) == false)
            return -1;
         #endregion

         #region start file writing in different thread
         // The selection bounds are used directly as record indices. SetRowSelectStart is given a
         // record index elsewhere in this form, so unlike SaveLinesToFile no row-to-record
         // conversion is made.
         int starti = m_dphyMgr.GetRowSelectStart();
         int endi = m_dphyMgr.GetRowSelectEnd();

         return StartWriteFileThread(fn, starti, endi, fileType, false);
         #endregion
         }
      #endregion
      //
      #region write file thread worker
      //
      #region write all lines of disassembly to file
      public int SaveLinesToFile(string fn, int fileType)
         {
         # region get output file name
         if (fn == null && GetOutputFileName(ref fn, fileType) == false)
            return -1;
         #endregion

         #region start file writing in different thread
         // The log row count is also the index of the last log row, since log rows start at 1.
         int endi = m_dphyMgr.GetLogRowCount();

         // The writers take record indices, so the first and last log rows (1 and count) are
         // passed as the records they show. With a filter on, these differ from the row numbers.
         return StartWriteFileThread(fn, m_dphyMgr.LogRowInxToRecInx(1), m_dphyMgr.LogRowInxToRecInx(endi), fileType, false);
         #endregion
         }
      #endregion
      //
      #region start file writing thread
      /// <summary>
      /// Writes records startRecInx..endRecInx (inclusive) to fn: fileType 1 is PDF, 2 is CSV, 3 is
      /// PKT. Returns 0 at once; the write runs from the first tick of m_writeFileTimer. The form
      /// is busy until the write ends (IsUpdating is true, Run/Stop reads "Abort" and sets
      /// m_writeFileAbort), so an RPC caller (fromRPC) learns the end from the run status.
      /// The writers run on the UI thread: they update the status line and read the grid and the
      /// display manager, which the grid's painting uses too. Their status updates let the UI (and
      /// the Abort button) run while they work.
      /// </summary>
      public int StartWriteFileThread(string fn, int startRecInx, int endRecInx, int fileType, bool fromRPC)
         {
         // The request is kept in fields because the timer's Tick handler receives no arguments. A
         // second call before the tick fires replaces the first request.
         m_threadFn = fn;
         m_threadStartRecInx = startRecInx;
         m_threadEndRecInx = endRecInx;
         m_threadFileType = fileType;
         // Cleared here so that an abort left over from an earlier write does not stop this one at
         // its first row.
         m_writeFileAbort = false;

         // The form stays busy until the tick handler's finally block calls
         // SetControlState(false).
         SetControlState(true);

         // Removing the handler before adding it keeps exactly one subscription however often this
         // runs. A second subscription would start the same write twice on one tick.
         m_writeFileTimer.Tick -= WriteFileTimerTick;
         m_writeFileTimer.Tick += WriteFileTimerTick;
         // A 1 ms interval starts the write as soon as the message loop handles the timer, which
         // is after this method has returned 0 to its caller.
         m_writeFileTimer.Interval = 1;
         m_writeFileTimer.Start();
         return 0;
         }

      private void WriteFileTimerTick(object sender, EventArgs e)
         {
         // Stopped first, so the tick fires only once. Otherwise it would fire again while the
         // writer's status updates let the message loop run.
         m_writeFileTimer.Stop();
         try
            {
            // An unknown fileType writes nothing, but the finally block still frees the form.
            if (m_threadFileType == 1)
               SaveLinesToPdf(m_threadFn, m_threadStartRecInx, m_threadEndRecInx);
            else if (m_threadFileType == 2)
               SaveLinesToCSV(m_threadFn, m_threadStartRecInx, m_threadEndRecInx);
            else if (m_threadFileType == 3)
               SaveLinesToPkt(m_threadFn, m_threadStartRecInx, m_threadEndRecInx);
            }
         catch (Exception ex)
            {
            // A failed write (e.g. a file that can't be written) must not leave the form busy.
            Status("Error writing " + m_threadFn + ": " + ex.Message);
            }
         finally
            {
            // Cleared in finally, so an abort or an exception still leaves the flag cleared and
            // the controls enabled.
            m_writeFileAbort = false;
            SetControlState(false);
            }
         }
      #endregion
      //
      #region create pdf table for single packet, with 2 columns
      public PdfPTable CreateMnem(string[] vals, Chunk tab1, Chunk tab2, Font f1, Font f2)
         {
         // Two columns, no borders. vals[0] goes in f1 as the first cell, and every later value
         // becomes its own cell, indented by tab1 and set in f2. Cells fill left to right, two per
         // row, so vals[0] and vals[1] share the first row.
         PdfPTable table = new PdfPTable(2);
         table.DefaultCell.Border = Rectangle.NO_BORDER;
         //
         table.AddCell(new Phrase(vals[0], f1));
         for (int i = 1; i < vals.Length; i++)
            {
            Paragraph p = new Paragraph();
            p.Add(new Chunk(tab1));
            p.Add(new Phrase(vals[i], f2));
            table.AddCell(p);
            }

         return table;
         }
      #endregion
      //
      #region add cell to pdf table header row
      public void AddHeaderCell(string text, Font f, PdfPTable table)
         {
         PdfPCell pdfCell = null;

         // Header cells do not wrap, so a long title stays on one line. Text is centred on the
         // grid's header background colour.
         pdfCell = new PdfPCell(new Phrase(new Chunk(text, f)));
         pdfCell.NoWrap = true;
         pdfCell.HorizontalAlignment = Element.ALIGN_CENTER;
         pdfCell.VerticalAlignment = Element.ALIGN_CENTER;
         pdfCell.BackgroundColor = new BaseColor(Clr.GridHdrBgClr);
         table.AddCell(pdfCell);
         }
      #endregion
      //
      #region add column headings to pdf table
      public void AddColumnHeadings(int rowHdrCnt, int startCol, int colCnt, int[] sortVisColInx, Font f, PdfPTable table)
         {
         // Builds two header rows: grid header titles first, then radix strings from
         // GetRadixCellData. In each row the rowHdrCnt frozen grid columns 0.. come first, then
         // colCnt columns taken from sortVisColInx starting at startCol. HeaderRows = 2 makes
         // iTextSharp repeat both rows at the top of each page the table runs onto.
         for (int i = 0; i < rowHdrCnt; i++)
            AddHeaderCell(Grid.Columns[i].HeaderText, f, table);

         for (int i = startCol; i < startCol + colCnt; i++)
            {
            int colInx = sortVisColInx[i];
            AddHeaderCell(Grid.Columns[colInx].HeaderText, f, table);
            }

         // The radix row walks the columns in the same order as the title row, so each radix
         // string sits under its title.
         for (int i = 0; i < rowHdrCnt; i++)
            AddHeaderCell(m_dphyMgr.GetRadixCellData(i), f, table);

         for (int i = startCol; i < startCol + colCnt; i++)
            {
            int colInx = sortVisColInx[i];
            AddHeaderCell(m_dphyMgr.GetRadixCellData(colInx), f, table);
            }

         // set table header attributes
         table.HeaderRows = 2;
         }
      #endregion
      //
      #region save line of disassembly to specified pdf file
      public void SaveLinesToPdf(string fn, int rowStartInx, int rowEndInx)
         {
         PdfWriter pdfWriter;
         PdfPCell pdfCell = null;
         // The writers are given record indices, but cells are read by log row. With a filter on,
         // a hidden record has no log row of its own.
         int startLogRowInx = m_dphyMgr.RecInxToLogRowInx(rowStartInx);
         int endLogRowInx = m_dphyMgr.RecInxToLogRowInx(rowEndInx);

         // A span of more than 50000 log rows is refused before any file is created; end − start =
         // 50000, which is 50001 rows, still passes.
         if (endLogRowInx - startLogRowInx > 50000)
            {
            // The wait cursor is turned off before the modal message, so the user is not shown a
            // busy pointer while the dialog waits.
            Application.UseWaitCursor = false;
            MsgBox.OK("Can't generate PDF file (selection too large).  Please select fewer disassembly lines to export.", "Error", MsgBox.OK_DLG_TYPE.ERR);
            Status("PDF generation aborted (selection too large).");
            return;
            }

         Status("Generating PDF...");
            {
            Color bgColor;
            Color tmpBgColor;
            Color tmpFgColor;

            string[] cellLines = null;
            bool cellLinesValid = false;

            bool boldFtFlag = false;
            bool lineBeginning=false;
            int justification = 0;

            int pageWdthPels;
            int pageHgtPels;
            int pageMrgnPage;
            int pageMrgnText;

     
            // These colours and the cell-layout variables above are refilled for every cell by
            // FillCellPaintingArgs through its ref arguments.
            bgColor = new Color();
            tmpBgColor = new Color();
            tmpFgColor = new Color();

            // The page is built below as Rectangle(pageHgtPels, pageWdthPels), so by default it is
            // 612 wide and 828 tall. pageMrgnText (20) becomes the left and right margin and
            // pageMrgnPage (40) the top and bottom margin.
            pageWdthPels = 828;
            pageHgtPels = 612;
            pageMrgnPage = 40;
            pageMrgnText = 20;
            // txtHgt is the width left between the side margins (612 − 40 = 572), and the column
            // packing below measures against it. txtWdth is the height between the top and bottom
            // margins (828 − 80 = 748).
            int txtHgt = pageHgtPels - (2 * pageMrgnText);
            int txtWdth = pageWdthPels - (2 * pageMrgnPage);

            // width/height swap
            if (m_exportPdfLandscape)
               {
               // All three pairs are swapped together, so the names stay consistent: landscape
               // gives an 828 × 612 page with 40-point side margins, 20-point top and bottom
               // margins and txtHgt = 748.
               int t1 = pageWdthPels; pageWdthPels = pageHgtPels; pageHgtPels = t1;
               int t2 = pageMrgnText; pageMrgnText = pageMrgnPage; pageMrgnPage = t2;
               int t3 = txtHgt; txtHgt = txtWdth; txtWdth = t3;
               }

            // Document takes margins in left, right, top, bottom order. That is why the text
            // margin is passed twice before the page margin.
            Document pdfDoc = new Document(new Rectangle(pageHgtPels, pageWdthPels), pageMrgnText, pageMrgnText, pageMrgnPage, pageMrgnPage);
            try
               {
               // FileMode.Create truncates an existing file. If the stream cannot be opened, a
               // message is shown and the method returns before anything is written.
               pdfWriter = PdfWriter.GetInstance(pdfDoc, new FileStream(fn, FileMode.Create));
               }
            catch
               {
               Application.UseWaitCursor = false;
               MsgBox.OK("Can't open PDF file: " + fn + ". Is it already open?", "Error Opening File", MsgBox.OK_DLG_TYPE.ERR);
               Status("PDF generation aborted (can't open file).");
               return;
               }

            // resize body to print header in
            int shiftup = 10;
            // The MarginBox reaches 10 points beyond the top and bottom margins. With the default
            // page it spans (20, 30) to (592, 798): 612 − 20 = 592 and 828 − 30 = 798.
            int bottom = pageMrgnPage - shiftup;
            Rectangle page1 = new Rectangle(pageMrgnText, bottom, pageHgtPels - pageMrgnText, pageWdthPels - bottom);
            pdfWriter.SetBoxSize("MarginBox", page1);


            // add header
            HeaderFooter pdfHeaderFooter = new HeaderFooter();
            // The header text holds the file name and the date and time generation started. The
            // page event is set before Open, so it is in place for the first page.
            pdfHeaderFooter.m_pageHeader = fn + " -- Printed on " + System.DateTime.Now.ToShortDateString() + ": " + System.DateTime.Now.ToShortTimeString();
            pdfWriter.PageEvent = pdfHeaderFooter;

            pdfDoc.Open();

            // f[0] is white bold and is used for header cells and for first lines on dark
            // backgrounds. f[1] is bold in the grid's foreground colour, f[2] is light-grey normal
            // and f[3] is dark-grey normal. Cells pick an index through ftColor and decodeFtColor.
            Font[] f = new Font[4];
            f[0] = FontFactory.GetFont(FontFactory.HELVETICA, 5, iTextSharp.text.Font.BOLD, new BaseColor(255, 255, 255));
            f[1] = FontFactory.GetFont(FontFactory.HELVETICA, 5, iTextSharp.text.Font.BOLD, new BaseColor(Clr.GridFgClr));
            f[2] = FontFactory.GetFont(FontFactory.HELVETICA, 5, iTextSharp.text.Font.NORMAL, new BaseColor(170, 170, 170));
            f[3] = FontFactory.GetFont(FontFactory.HELVETICA, 5, iTextSharp.text.Font.NORMAL, new BaseColor(100, 100, 100));
            // Each chunk is a tab to a fixed position: tab1 to 5 points, which indents decoded
            // lines, and tab2 to 50 points, where text after a '\t' lines up.
            Chunk tab1 = new Chunk(new iTextSharp.text.pdf.draw.VerticalPositionMark(), 5);
            Chunk tab2 = new Chunk(new iTextSharp.text.pdf.draw.VerticalPositionMark(), 50);

            // calc col widths
            int visColCnt = 0;
            for (int i = 0; i < Grid.Columns.Count; i++)
               {
               if (Grid.Columns[i].Visible == true)
                  visColCnt++;
               }

            // sortVisCols lists visible grid column indices in on-screen DisplayIndex order.
            // Example: visible columns 0, 2 and 3 with DisplayIndex 0, 2 and 1 give {0, 3, 2}. A
            // display slot held by a hidden column finds no match and is skipped.
            int visColInx = 0;
            int[] sortVisCols = new int[visColCnt];
            for (int i = 0; i < Grid.Columns.Count; i++)
               {
               for (int j = 0; j < Grid.Columns.Count; j++)
                  {
                  if (Grid.Columns[j].Visible == true && Grid.Columns[j].DisplayIndex == i)
                     {
                     sortVisCols[visColInx++] = j;
                     break;
                     }
                  }
               }

            int[] colWidths = new int[visColCnt];
            for (int visColInx2 = 0; visColInx2 < visColCnt; visColInx2++)
               {
               int colInx1 = sortVisCols[visColInx2];
               // The PDF width of a column is half its on-screen width in pixels.
               colWidths[visColInx2] = Grid.Columns[colInx1].Width / 2;
               }

            // Columns that do not fit one page width are split into bands of at most 4. Each band
            // is printed as its own table, and columns left over after the fourth band are not
            // printed.
            int maxPageColCnt = 4;
            // The first rowHdrCnt visible columns are repeated at the left of every band, so each
            // band row can still be matched to its log row.
            int rowHdrCnt = 1;  // freeze

            int pmt1 = rowHdrCnt;
            int pmt2 = 0;

            int[] htTable = new int[maxPageColCnt];
            int[] startcolTable = new int[maxPageColCnt];
            int[] eclipseColCntTable = new int[maxPageColCnt];

            // Each band starts with the frozen widths and adds the following columns while the
            // total stays within txtHgt. Example with txtHgt 572 and widths {40, 200, 300, 150}:
            // band 0 takes 40 + 200 + 300 = 540, adding 150 would pass 572, so band 1 takes 40 +
            // 150 = 190 and reaches the last column.
            int startCol = pmt1;
            int xcol;
            for (pmt2 = 0; pmt2 < maxPageColCnt; pmt2++)
               {
               htTable[pmt2] = 0;
               startcolTable[pmt2] = startCol;
               eclipseColCntTable[pmt2] = 0;

               for (int cellPmt = 0; cellPmt < rowHdrCnt; cellPmt++)
                  htTable[pmt2] += colWidths[cellPmt];

               for (xcol = startCol; xcol < visColCnt; xcol++)
                  {
                  if (htTable[pmt2] + colWidths[xcol] > txtHgt)
                     break;
                  else
                     {
                     eclipseColCntTable[pmt2]++;
                     htTable[pmt2] += colWidths[xcol];
                     }
                  }
               startCol = xcol;
               if (xcol == visColCnt)
                  break;
               }

            // maxHtInx is the number of bands to print. In the example the loop breaks at pmt2 = 1
            // with one column in that band, so 2 bands are printed. If all 4 bands were used, the
            // loop ends with pmt2 = 4 and that is the count.
            int maxHtInx = 0;
            if (pmt2 == maxPageColCnt || eclipseColCntTable[pmt2] == 0)
               maxHtInx = pmt2;
            else
               maxHtInx = pmt2 + 1;

            // get overall percentages for print and write to file              
            long writeTotal = (endLogRowInx - startLogRowInx + 1) * maxHtInx;
            // writeTotal counts rows times bands, and writeCnt runs on across bands, so the
            // percentage covers the whole job. Example: 1000 rows in 2 bands gives 2000, and the
            // first band ends at 50%.
            int writeCnt = 0;  // actual write number
            int oldpercent = -1;

            for (pmt2 = 0; pmt2 < maxHtInx; pmt2++)
               {
               // pmt3 is the position in sortVisCols of the band's first non-frozen column, and
               // pmt4 is the number of those columns.
               int pmt3 = startcolTable[pmt2];
               int pmt4 = eclipseColCntTable[pmt2];

               // The band's packed width is set as TotalWidth and then locked, so the column
               // widths below are taken as exact points and are not scaled.
               PdfPTable table = new PdfPTable(pmt4 + rowHdrCnt);
               table.TotalWidth = htTable[pmt2];
               table.HorizontalAlignment = 0;//table aligned to left
               // While ElementComplete is false, adding the table to the document writes the
               // finished rows and drops them from memory. The final add after ElementComplete =
               // true flushes the rest.
               table.ElementComplete = false;

               // Widths follow the cell order used for each row: frozen columns first, then the
               // band's columns in display order.
               int[] table_width = new int[pmt4 + rowHdrCnt];
               int tpmt = 0;
               for (int xi = 0; xi < rowHdrCnt; xi++)
                  table_width[tpmt++] = colWidths[xi];

               for (int xi = 0; xi < pmt4; xi++)
                  table_width[tpmt++] = colWidths[pmt3 + xi];

               table.SetWidths(table_width);

               table.LockedWidth = true;

               // add row and col titles
               AddColumnHeadings(rowHdrCnt, pmt3, pmt4, sortVisCols, f[0], table);

               // fill in values
               #region for each row
               for (int i = startLogRowInx; i <= endLogRowInx; i++)
                  {
                  // Integer percent. Example: writeCnt 1500 of 2000 gives 75, and the status line
                  // only changes when the value grows.
                  writeCnt++;
                  // Progress is capped just below 100 %, so the completion
                  // message below is what reports the end.
                  int percent = 100 * writeCnt / (int)writeTotal;
                  if (percent > oldpercent && percent < 100)
                     {
                     Status("Generating PDF...  " + percent.ToString() + "% complete");
                     Util.SetControlPropertyThreadSafe(this.RunStatusLabel, "Text", "PDF " + percent.ToString() + "%");
                     oldpercent = percent;
                     }

                  // The abort flag is checked before each row. Breaking here leaves the current
                  // table unfinished, and the check after the row loop then ends the band loop as
                  // well.
                  if (m_writeFileAbort == true)
                     break;  // break out of row loop

                  // The partial table is flushed to the document every 20 rows,
                  // keyed on the absolute log row index.
                  if (i % 20 == 0)
                     pdfDoc.Add(table);

                  #region add  cells to row
                  // Walks positions pmt3 − rowHdrCnt to pmt3 + pmt4 − 1. The first rowHdrCnt
                  // positions map to grid columns 0.., and the rest map through sortVisCols.
                  // Example with pmt3 = 3, pmt4 = 2, rowHdrCnt = 1: position 2 gives column 0, and
                  // positions 3 and 4 give sortVisCols[3] and sortVisCols[4].
                  for (int pmt6 = pmt3 - rowHdrCnt; pmt6 < pmt3 + pmt4; pmt6++)
                     {
                     int realColInx;
                     if (pmt6 < pmt3)
                        realColInx = (pmt6 - (pmt3 - rowHdrCnt));
                     else
                        realColInx = sortVisCols[pmt6];

                     // Cell text is read from the display manager by log row and grid column, not
                     // from the grid control.
                     string lineText = m_dphyMgr.GetLogCellText(i, realColInx);

                     // Fills, through the ref arguments, the cell colours, the split lines with
                     // their validity flag, the bold flag, the justification code and
                     // lineBeginning for this cell.
                     FillCellPaintingArgs(i, realColInx, lineText, true, ref tmpFgColor, ref tmpBgColor, ref cellLines, ref cellLinesValid, ref boldFtFlag, ref justification, ref lineBeginning, ref bgColor);

                     // if background is dark, make text white
                     byte minc = Math.Min(tmpBgColor.R, Math.Min(tmpBgColor.G, tmpBgColor.B));
                     // A background whose darkest channel is below 128 uses white bold for the
                     // first line and light grey for decoded lines. Otherwise bold cells use f[1]
                     // and f[3], and plain cells use f[3] throughout. Example: background (40,
                     // 200, 200) has minimum 40, so it counts as dark.
                     int ftColor;
                     int decodeFtColor;
                     if (minc < 128)
                        {
                        ftColor = 0;
                        decodeFtColor = 2;
                        }
                     else if (boldFtFlag)
                        {
                        ftColor = 1;
                        decodeFtColor = 3;
                        }
                     else
                        {
                        ftColor = 3;
                        decodeFtColor = 3;
                        }

                     // generate cell as phrase and add to table
                     Paragraph p = new Paragraph();

                     #region build phrase
                     //
                     // special handling for MIPI symbols (subscript, superscript, and underline) which are embedded in the text and not included in boldFtFlag
                     if (cellLines != null & cellLinesValid)
                        {
                        // When the split lines are valid, only the first line is printed, indented
                        // by tab1 in the decode font. Text before its first tab comes first, then
                        // a jump to tab2, then the rest, which starts with the '\t' itself. A tab
                        // at index 0 is not split, because tabInx must be above 0.
                        p.Font = f[decodeFtColor];
                        p.Add(new Chunk(tab1));
                        int tabInx = cellLines[0].IndexOf('\t');
                        if (tabInx > 0)
                           {
                           p.Add(new Chunk(cellLines[0].Substring(0, tabInx), p.Font));
                           p.Add(new Chunk(tab2));
                           p.Add(new Chunk(cellLines[0].Substring(tabInx, cellLines[0].Length - tabInx), p.Font));
                           }
                        else
                           p.Add(new Chunk(cellLines[0], p.Font));
                        }
                     //
                     // the rest is handled conventionally (embedded in \n, and normal boldFtFlag)
                     else if (cellLines != null && cellLines.Length > 1)
                        {
                        // Multi-line text: the first line is in the main font, and each later line
                        // starts on a new line, indented by tab1. Any text after a tab in those
                        // lines is aligned at tab2.
                        p.Add(new Phrase(cellLines[0], f[ftColor]));
                        for (int phrasePmt = 1; phrasePmt < cellLines.Length; phrasePmt++)
                           {
                           p.Add(new Chunk("\n", f[decodeFtColor]));
                           p.Add(new Chunk(tab1));
                           int tabInx = cellLines[phrasePmt].IndexOf('\t');
                           if (tabInx > 0)
                              {
                              p.Add(new Phrase(cellLines[phrasePmt].Substring(0, tabInx), f[decodeFtColor]));
                              p.Add(new Chunk(tab2));
                              p.Add(new Phrase(cellLines[phrasePmt].Substring(tabInx, cellLines[phrasePmt].Length - tabInx), f[decodeFtColor]));
                              }
                           else
                              p.Add(new Phrase(cellLines[phrasePmt], f[decodeFtColor]));
                           }
                        }
                     else
                        p.Add(new Phrase(lineText, f[ftColor]));
                     #endregion

                     // PaddingTop and the reduced leading keep each row short.
                     pdfCell = new PdfPCell(p);
                     pdfCell.PaddingTop = 3;
                     //
                     pdfCell.SetLeading(0, 0.55F);  // 0 fixed leading, 0.55 multiplied (line height)
                     //
                     if (justification == 2)
                        pdfCell.HorizontalAlignment = Element.ALIGN_CENTER;
                     else if (justification == 3)
                        pdfCell.HorizontalAlignment = Element.ALIGN_LEFT;
                     else if (justification == 1)
                        pdfCell.HorizontalAlignment = Element.ALIGN_RIGHT;
                     // Justification codes 2, 3 and 1 map to centre, left and right; any other
                     // code keeps the cell's default alignment. The background copies the cell
                     // colour.
                     pdfCell.BackgroundColor = new BaseColor((int)tmpBgColor.R, (int)tmpBgColor.G, (int)tmpBgColor.B);
                     // A 1-point top border marks rows where lineBeginning is set; other rows get
                     // no top border.
                     pdfCell.BorderWidthTop = (lineBeginning ? 1 : 0);
                     table.AddCell(pdfCell);
                     }
                  #endregion
                  }
               #endregion

               // After an abort the band loop ends before this table is marked complete, so no
               // later bands are started.
               if (m_writeFileAbort == true)  // cancel current operation
                  break;
 
               // The last add flushes the rows not yet written, and NewPage starts the next band
               // on a fresh page.
               table.ElementComplete = true;
               pdfDoc.Add(table);
               pdfDoc.NewPage();
               }
            if (m_writeFileAbort == true)
               {
               pdfDoc.Add(new Chunk(" "));  // force a new page
               }
            try
               {
               // Close finishes the PDF and releases the file stream. An exception here is
               // ignored, and the status below is still reported.
               pdfDoc.Close();
               }
            catch
               {
               }
            }
         // The final status depends on the abort flag, which is then cleared so the next export
         // starts clean.
         if (m_writeFileAbort == true)
            Status("PDF file generation aborted.");
         else
            Status("PDF file generation complete.");
         m_writeFileAbort = false;
         }
      #endregion

      #region save line of disassembly to specified csv file
      public int SaveLinesToCSV(string fn, int rowStartInx, int rowEndInx)
         {
         // mnemInx marks the grid column named "Mnem", which gets special handling below. It stays
         // −1 when no column has that name.
         int mnemInx = -1;
         int startLogRowInx = m_dphyMgr.RecInxToLogRowInx(rowStartInx);
         int endLogRowInx = m_dphyMgr.RecInxToLogRowInx(rowEndInx);

         // Same limit as the PDF writer: spans of more than 50000 log rows are refused, and −1 is
         // returned.
         if (endLogRowInx - startLogRowInx > 50000)
            {
            Application.UseWaitCursor = false;
            MsgBox.OK("Can't generate CSV file (selection too large).  Please select fewer disassembly lines to export.", "Error", MsgBox.OK_DLG_TYPE.ERR);
            Status("CSV generation aborted (selectino too large).");
            return -1;
            }

         // Any existing file is deleted next, because every write below appends to fn.
         Status("Generating CSV file...");

         // delete old file
         if (File.Exists(fn))
            File.Delete(fn);

         // which columns are in table (visible)?  (mnem column is multi-line, so special handling required)
         int visColCnt = 0;
         // One pass finds the mnemonic column and counts the visible columns.
         for (int i = 0; i < Grid.Columns.Count; i++)
            {
            if (Grid.Columns[i].Name == "Mnem")
               mnemInx = i;
            if (Grid.Columns[i].Visible == true)
               visColCnt++;
            }

         // get bool array with true if visible
         int visColInx = 0;
         // Built as in the PDF writer: visible grid columns in on-screen order. CSV has no frozen
         // column and no bands; every visible column goes on each line.
         int[] sortVisCols = new int[visColCnt];
         for (int i = 0; i < Grid.Columns.Count; i++)
            {
            for (int j = 0; j < Grid.Columns.Count; j++)
               {
               if (Grid.Columns[j].Visible == true && Grid.Columns[j].DisplayIndex == i)
                  {
                  sortVisCols[visColInx++] = j;
                  break;
                  }
               }
            }

         // monitor progress
         int writeRowCnt = endLogRowInx - startLogRowInx + 1;
         // writeRowCnt is the number of log rows to write and drives the percentage shown.
         int writeRowInx = 0;
         int oldpercent = -1;

         // create array of strings to pass to save in one call
         StringBuilder sb = new StringBuilder(16 * 1024 * 1024);
         // The buffer starts with room for 16 M characters and is flushed to the file every 500
         // rows, so a large export is written in pieces.
         sb.Length = 0;

         // col names on 1st line
         for (int colInx = 0; colInx < sortVisCols.Length; colInx++)
            {
            // Column titles are joined with commas, with no comma after the last one.
            int gridColInx = sortVisCols[colInx];
            sb.Append(Grid.Columns[gridColInx].HeaderText);
            if (colInx < sortVisCols.Length - 1)
               sb.Append(",");
            }
         sb.Append("\n");

         // 2nd row is time radix
         for (int colInx = 0; colInx < sortVisCols.Length; colInx++)
            {
            int gridColInx = sortVisCols[colInx];
            // The second line holds each column's radix string, in the same column order.
            sb.Append(m_dphyMgr.GetRadixCellData(gridColInx));
            if (colInx < sortVisCols.Length - 1)
               sb.Append(",");
            }
         sb.Append("\n");

         #region for each row
         for (int i = startLogRowInx; i <= endLogRowInx; i++)
            {
            writeRowInx++;
            int percent = 100 * writeRowInx / writeRowCnt;
            if (percent > oldpercent && percent < 100)
               {
               Status("Generating CSV...  " + percent.ToString() + "% complete");
               Util.SetControlPropertyThreadSafe(this.RunStatusLabel, "Text", "CSV " + percent.ToString() + "%");
               oldpercent = percent;
               }

            // If aborted, the rows already buffered are still written by the final append, so the
            // file keeps every row before the abort.
            if (m_writeFileAbort == true)
               break;

            // every 500 lines, append to file
            if (i % 500 == 0)
               {
               // Flushes happen when the absolute log row index is a multiple of 500. Example: a
               // start at row 480 flushes at 500 with the two header lines and rows 480–499, then
               // at 1000, 1500 and so on.
               FileIO.FileAppendString(fn, sb.ToString(), false);
               sb.Length = 0;
               }

            for (int colInx = 0; colInx < sortVisCols.Length; colInx++)
               {
               int gridColInx = sortVisCols[colInx];
               // Each value is read by log row and grid column index.
               string lineText = m_dphyMgr.GetLogCellText(i, gridColInx);

               // translate commas (would cause double entry)
               if (gridColInx == mnemInx)
                  {
                  // A Mnem cell is split on '\n', and only its first line is kept, with commas
                  // turned into spaces. Example: "MOV a,b\nx" becomes "MOV a b". If the split
                  // gives no parts, the raw text is used. Other columns are written as they are.
                  string[] parts = FileIO.SplitLineIntoTokens(lineText, new char[]{'\n'}, false);
                  if (parts.Length > 0)
                     {
                     parts[0] = parts[0].Replace(',', ' ');
                     sb.Append(parts[0]);
                     }
                  else
                     sb.Append(lineText);
                  }
               else
                  sb.Append(lineText);
               if (colInx < sortVisCols.Length - 1)
                  sb.Append(",");
               }
            // Each line ends with a bare '\n'.
            sb.Append("\n");
            }
         #endregion

         // write final lines to file
         FileIO.FileAppendString(fn, sb.ToString(), false);

         // Aborted and finished runs both return 0; only a refused span returns −1.
         if (m_writeFileAbort == true)
            Status("CSV file generation aborted.");
         else
            Status("CSV file generation complete.");
         m_writeFileAbort = false;

         return 0;
         }
      #endregion

      #region save packets of disassembly to specified pkt file
      /// <summary>
      /// Writes the packets whose first record lies in rowStartInx..rowEndInx (record indices,
      /// inclusive), in capture order. With m_exportPktVisible set, packets whose first record the
      /// filter hides are left out. Timestamps are in seconds from the start of the capture, and
      /// the packet bytes are the decoded (descrambled) bytes.
      /// </summary>
      public int SaveLinesToPkt(string fn, int rowStartInx, int rowEndInx)
         {
         // Packets are collected in a list and written in one WritePKTFile call once the scan has
         // finished.
         PKTFile pktFile = new PKTFile();
         List<PKTFile.PKT> pkts = new List<PKTFile.PKT>();
         // The scan runs over every decoded packet by header index, not over log rows. The range
         // test uses the record index of each packet's first record.
         int pktCnt = m_dphyData.GetPacketCount();
         int oldpercent = -1;

         Status("Generating PKT file...");

         for (int hdrRecInx = 0; hdrRecInx < pktCnt; hdrRecInx++)
            {
            // The percentage counts every packet examined, including skipped ones, and updates
            // only the run-status label.
            int percent = 100 * hdrRecInx / pktCnt;
            if (percent > oldpercent)
               {
               Util.SetControlPropertyThreadSafe(this.RunStatusLabel, "Text", "PKT " + percent.ToString() + "%");
               oldpercent = percent;
               }

            if (m_writeFileAbort == true)
               break;

            // The range is inclusive. Example: with 100..200, a packet whose first record is 150
            // is kept and one at 201 is skipped.
            int recInx = m_dphyData.MapHdrRecInxToRecInx(hdrRecInx);
            if (recInx < rowStartInx || recInx > rowEndInx)
               continue;
            // With m_exportPktVisible set, a packet is kept only when IsRecInxLogRowInx accepts
            // its first record.
            if (m_exportPktVisible && !m_dphyMgr.IsRecInxLogRowInx(recInx))
               continue;

            PKTFile.PKT pkt = new PKTFile.PKT();
            // Flags and bytes are filled through ref. Missing bytes become an empty array, so
            // m_pktLen is 0 rather than failing on null.
            m_dphyData.GetPacketFlags(hdrRecInx, ref pkt.m_pktFlags);
            m_dphyData.GetPacketData(hdrRecInx, ref pkt.m_pktBytes);
            if (pkt.m_pktBytes == null)
               pkt.m_pktBytes = new byte[0];
            pkt.m_pktLen = pkt.m_pktBytes.Length;
            // Each packet is timed from its first record, through MapRecInxToTime.
            pkt.m_timestamp = m_dphyData.MapRecInxToTime(recInx);
            pkts.Add(pkt);
            }

         int res = 0;
         // An abort writes no file at all, and res stays 0.
         if (m_writeFileAbort == true)
            Status("PKT file generation aborted.");
         else
            {
            // The file header carries the packet list, the measured bit rate, the standard, the
            // lane count and the decode options that apply when the file is read back.
            pktFile.m_pktCount = pkts.Count;
            pktFile.m_pkts = pkts.ToArray();
            pktFile.m_hsBitRate = m_dphyData.m_captMeasBitRate;
            pktFile.m_standard = G.m_standard;
            pktFile.m_activeLaneCnt = m_dphyData.m_activeLaneCnt;
            // The decoder descrambles the packets, so a scrambled link gives "was scrambled".
            if ((G.m_isDSI && m_options.m_DSI2Scrambling) || (G.m_isCSI && m_options.m_CSI2Scrambling))
               pktFile.m_hdrFlags |= PKTFile.FLAG_WAS_SCRAMBLED;
            if (m_options.m_wmIsVideo)
               pktFile.m_hdrFlags |= PKTFile.FLAG_WM_IS_VIDEO;
            // The trace's picture parameter sets by PPS index; unused slots below the last one
            // in use are written as zeros, so the indices stay as the trace selects them.
            int ppsCount = 0;
            // ppsCount is one more than the highest non-null slot. Example: slots {null, A, null,
            // B, null} give 4, written as zeros, A, zeros, B.
            for (int i = 0; i < m_dphyData.m_pps.Length; i++)
               {
               if (m_dphyData.m_pps[i] != null)
                  ppsCount = i + 1;
               }
            pktFile.m_ppsCount = ppsCount;
            pktFile.m_pps = new byte[ppsCount][];
            for (int i = 0; i < ppsCount; i++)
               pktFile.m_pps[i] = (m_dphyData.m_pps[i] != null ? m_dphyData.m_pps[i].ppsBuf : new byte[PPS_BYTES]);
            pktFile.m_rawDecodeFmt = m_options.m_rawDecodeFormat;
            pktFile.m_wmDataType = m_options.m_wmDataType;
            pktFile.m_wmRGBBitOrder = m_options.m_wmRGBBitOrder;
            pktFile.m_wmPixPerLine = m_options.m_wmPixPerLine;

            // A negative result is reported with the text held in ERR.m_errorMsg, and the same
            // value is returned to the caller.
            res = pktFile.WritePKTFile(fn);
            if (res < 0)
               Status(ERR.m_errorMsg);
            else
               Status("PKT file generation complete (" + pkts.Count.ToString() + " packets).");
            }
         // Cleared on every path, so the next export is not stopped at once.
         m_writeFileAbort = false;

         return res;
         }
      #endregion
      #endregion

      #region test pdf
      /// <summary>
      /// Writes a fixed sample table of numbered rows with placeholder fields at full page width,
      /// independent of the capture data.
      /// </summary>
      public void SaveLinesToPdfDummy(string fn, int rowStartInx, int rowEndInx)
         {
         Document doc = new Document();
         PdfWriter.GetInstance(doc, new FileStream(fn, FileMode.Create));
         doc.Open();

         Font f = FontFactory.GetFont(FontFactory.HELVETICA, 5);
         float[] colWidths = new float[]{7.5F, 22f, 25f, 30f};
         PdfPTable table = null;
         table = new PdfPTable(colWidths);
         table.WidthPercentage= 100;

         //the cell object
         table.AddCell(new Phrase("No", f));
         table.AddCell(new Phrase("Date", f));
         table.AddCell(new Phrase("Amount", f));
         for (int i = 0; i < 10; i++)
            {
            table.AddCell(new Phrase((i+1).ToString(), f));
            table.AddCell(new Phrase("Field1", f));
            table.AddCell(new Phrase("Field2", f));
            table.AddCell(new Phrase("Field3", f));
            }

         //add the PdfTable to the document
         doc.Add(table);
         doc.Close();
      }
      #endregion
      //
      #endregion

      #region write video files
      #region write video file  
      public int VideoSaveFrame(BelriTia.Util.CallbackS printStatusCallback, string baseStatusMsg, string fn, int frameInx)
         {
         // Wraps m_frameDisp.VideoSaveFrame with a wait cursor and status messages. The frame
         // number is shown 1-based, and the final status text comes back through statusMsg.
         string statusMsg = "";

         Application.UseWaitCursor = true;
         Status("Writing frame " + (frameInx + 1) + " to file...");

         int status = m_frameDisp.VideoSaveFrame(printStatusCallback, baseStatusMsg, fn, frameInx, ref statusMsg);

         Status(statusMsg);
         Application.UseWaitCursor = false;

         return status;
         }
      #endregion

      #region button handlers
      //
      #region save selected frames to bmp
      private void VideoSaveButton_Click(object sender, EventArgs e)
         {
         // Grid row index and frame index are the same, so the ticked rows in m_videoRowSel give
         // the frames to save.
         List<int> frameInxs = new List<int>();

         for (int rowInx = 0; rowInx < videoGrid.RowCount; rowInx++)
            {
            if (m_videoRowSel[rowInx] == true)
               frameInxs.Add(rowInx);
            }

         if (frameInxs.Count == 0)
            {
            Status("Please check the frame(s) you want to save");
            return;
            }

         // get selected file name
         SaveFileDialog saveFileDlg = new SaveFileDialog();
         saveFileDlg.Filter = "All Files (*.*)|*.*|BMP Files (*.bmp)|*.bmp";
         saveFileDlg.FilterIndex = 1;
         // The dialog's own overwrite prompt is off, because a multi-frame save writes numbered
         // names and checks for existing files itself.
         saveFileDlg.OverwritePrompt = false;

         DialogResult dr = saveFileDlg.ShowDialog(this);
         if (dr == DialogResult.OK)
            {
            string fn = saveFileDlg.FileName;
            string ext = Path.GetExtension(fn);
            string withoutExt = Path.GetFileNameWithoutExtension(fn);
            string nonumstr = withoutExt;
            string dir = Path.GetDirectoryName(fn);

            // Matches runs of digits containing a nonzero digit, with leading zeros included; the
            // last run is taken as the sequence number. Example: "clip07" gives 7 and prefix
            // "clip", so frames are saved as clip7, clip8 and so on. "shot" has no match and gives
            // shot1, shot2; "img000" also has no match and gives img0001.
            Regex regex = new Regex(@"0*[1-9][0-9]*");
            MatchCollection numsColl = null;

            // if just one frame, single file save
            if (frameInxs.Count == 1)
               {
               // A single frame is saved under the chosen name as it is, with no numbering.
               VideoSaveFrame(new BelriTia.Util.CallbackS(Status), "Saving frame...", fn, frameInxs[0]);
               return;
               }

            #region multiple frames, ask before overwriting series?
            numsColl = regex.Matches(withoutExt);             // get last number

            int num = 1;
            if (numsColl.Count > 0)
               {
               GroupCollection ee2 = numsColl[numsColl.Count - 1].Groups;
               num = Convert.ToInt32(ee2[0].Value);

               // separate number and prefix
               nonumstr = withoutExt.Substring(0, ee2[0].Index);
               }

            // One confirmation covers the whole series. Declining stops before the first existing
            // file, and frames already saved stay on disk.
            bool askOverwrite = false;
            foreach (int frameInx in frameInxs)
               {
               string newfn = nonumstr + num.ToString() + ext;
               // The path is joined with a backslash, and the file keeps the extension the user
               // chose.
               fn = dir + "\\" + newfn;

               if (askOverwrite == false)
                  {
                  if (File.Exists(fn))
                     {
                     bool ret = MsgBox.YesNo("OK to overwrite existing files in sequence?", "Warning", MsgBox.YESNO_DLG_TYPE.WARN);
                     if (ret == false)
                        return;
                     else
                        askOverwrite = true;
                     }
                  }
               // Stops at the first frame whose save returns a negative status.
               if (VideoSaveFrame(new BelriTia.Util.CallbackS(Status), "Saving frame " + frameInx + "...", fn, frameInx) < 0)
                  return;

               // Numbers are consecutive whatever the frame indices are. Example: frames 2, 5 and
               // 9 saved from "clip07" become clip7, clip8 and clip9.
               num++;
               }
            #endregion
            }
         }
      #endregion

      #region checkall
      /// <summary>
      /// Updates both the selection array and the visible "Sel" cell, so GetVideoGridString and the
      /// grid agree. It walks videoGrid.RowCount, which BuildVideoGridDataTable limits to 500 rows.
      /// </summary>
      private void VideoCheckAllButton_Click(object sender, EventArgs e)
         {
         for (int i = 0; i < videoGrid.RowCount; i++)
            {
            m_videoRowSel[i] = true;
            m_videoGridDataTable.Rows[i]["Sel"] = "X";
            }
         RefreshVideoGrid();
         }
      #endregion

      #region checknone
      /// <summary>
      /// Same as check-all, with the selection cleared and the cell set to a space.
      /// </summary>
      private void VideoCheckNoneButton_Click(object sender, EventArgs e)
         {
         for (int i = 0; i < videoGrid.RowCount; i++)
            {
            m_videoRowSel[i] = false;
            m_videoGridDataTable.Rows[i]["Sel"] = " ";
            }
         RefreshVideoGrid();
         }
      #endregion
      #endregion

      #region video grid mouse down
      /// <summary>
      /// Clicks are ignored unless the form is idle, and only hits on a cell count.
      /// </summary>
      private void VideoGridMouseDown(object sender, MouseEventArgs e)
         {
         if (IsIdle() == false)
            return;

         DataGridView.HitTestInfo hitInfo = videoGrid.HitTest(e.X, e.Y);
         if (hitInfo.Type != DataGridViewHitTestType.Cell)
            return;

         int colInx = hitInfo.ColumnIndex;
         int rowInx = hitInfo.RowIndex;

         // display the frame
         if (colInx == m_videoGridFrameDisplayCol)
            {
            // The grid is disabled and the wait cursor shown while the frame decodes. The empty
            // frame is shown first, then replaced by the decoded one.
            videoGrid.Enabled = false;
            Application.UseWaitCursor = true;
            Status("Decoding frame " + (rowInx + 1) + " for display...");
            m_frameDisp.ShowEmptyFrame();
            m_frameDisp.ShowFrame(rowInx);
            videoGrid.Enabled = true;
            Application.UseWaitCursor = false;
            return;
            }

         // toggle selection
         if (colInx == 1)
            {
            // Column 1 toggles the row's selection, keeping the array and the "Sel" text in step.
            m_videoRowSel[rowInx] = !m_videoRowSel[rowInx];
            m_videoGridDataTable.Rows[rowInx]["Sel"] = (m_videoRowSel[rowInx] ? "X" : " ");
            RefreshVideoGrid();
            return;
            }

         // jump to frame start in disassembly
         if (colInx == 0)
            {
            // Column 0 jumps to the frame's first record: −1 means the frame has none. Otherwise
            // the selection is set to that single record and the grid scrolls to its log row.
            int recInx = m_dphyData.GetFrameRecInx(rowInx);
            if (recInx == -1)
               return;

            int logRowInx = m_dphyMgr.RecInxToLogRowInx(recInx);
            m_dphyMgr.SetRowSelectStart(recInx);
            m_dphyMgr.SetRowSelectEnd(recInx);
            VScrollGrid(logRowInx);
            }
         }
      #endregion

      #region get grid string
      /// <summary>
      /// The column name is matched case-insensitively. A row without frame data gives "" for every
      /// column, and so does an unknown name.
      /// </summary>
      public string GetVideoGridString(int rowInx, string colName)
         {
         VideoInfo vi = null;
         VideoInfoPerType vit = null;
         VideoInfo viNext = null;
         VideoInfoPerType vitNext = null;
         string str = "";

         colName = colName.ToUpper();

         m_frameDisp.GetFrame(rowInx, ref vi, ref vit);

         if (vi == null)
            str = "";
         else if (colName == "FRAME")
            str = (rowInx + 1).ToString();
         else if (colName == "SEL")
            {
            if (m_videoRowSel[rowInx] == true)
               str = "X";
            }
         else if (colName == "TIME")
            str = Util.BuildTimeString(m_frameTime[rowInx], 1E-10);
         else if (colName == "VC")
            str = vi.VC.ToString();
         else if (colName == "TYPE")
            {
            string typeStr;
            
            if (G.m_isCSI == true)
               typeStr = CmdDefs.CSIVideoCmdString(vit.dataType);
            else
               typeStr = CmdDefs.DSIVideoCmdString(vit.dataType);
               
            str = typeStr;
            }
         else if (colName == "HACT")
            {
            // A zero or negative pixel count is shown as "???".
            if (vit.pixPerLine > 0)
               str = vit.pixPerLine.ToString();
            else
               str = "???";
            }
         else if (colName == "VACT")
            str = vit.activeLineCnt.ToString();
			else if (colName == "LINETIME")
            {
            // The stored difference is scaled by 5E-9 to seconds. Example: 200 gives 1E-6 s.
            if (m_options.m_wmIsVideo && vi.isWM && G.m_isDSI)
               str = "N/A";
				else
				   str = Util.BuildTimeString(vi.maxLineTimestampDiff * 5E-9, 5E-9);
            }
			else if (colName == "FRAMETIME")
            {
				// Frame time is the next frame's start time minus this frame's. "----" is shown
				// when there is no next frame or it has no start header.
				int nnfInx = m_frameDisp.GetNextFrameInx(rowInx);
				m_frameDisp.GetFrame(nnfInx, ref viNext, ref vitNext);
            if (nnfInx == -1 || viNext == null || viNext.frameStartHdrRecInx == -1)
				   str = "----";
				else
				   str = Util.BuildTimeString(m_frameTime[nnfInx] - m_frameTime[rowInx], 1E-6);
            }
			else if (colName == "HZ")
            {
				// Row 0 shows "----". Otherwise the rate is 1 / (next start − this start) with one
				// decimal. Example: 0.0166667 s gives "60.0".
				if (rowInx == 0)
				   str = "----";
				else
				   {
					#region get next frame time (one data entry previously)
					int nextInx = m_frameDisp.GetNextFrameInx(rowInx);
					m_frameDisp.GetFrame(nextInx, ref viNext, ref vitNext);
					if (nextInx == -1 || viNext == null || viNext.frameStartHdrRecInx == -1)
					   {
						str = "----";
						return str;
						}

					double frameTotalTime = m_frameTime[nextInx] - m_frameTime[rowInx];
					str = (1 / frameTotalTime).ToString("F1");
					#endregion
					}
            }
			else if (colName == "COMPLETE")
            {
            // "Yes" only when both the start and end header indices are set.
            if (vi.frameStartHdrRecInx != -1 && vi.frameEndHdrRecInx != -1)
				   str = "Yes";
				else
				   str = "No";
            }

         return str;
         }

      private object GetVideoGridValue(int rowInx, int colInx)
         {
         // Turns a grid column index into its name so the string lookup above can be reused.
         string colName = videoGrid.Columns[colInx].Name;
         return GetVideoGridString(rowInx, colName);
         }
      #endregion


      #region init data table
      public void ReInitVideoGrid()  // after DecodeStream() completes
         {
         int recInx = 0;

         // The frame display gets this form's status method and the decoded video info before the
         // frame count is read.
         m_frameDisp.m_parentStatus = new FrameDisplay.ParentStatus(this.Status);
         m_frameDisp.SetVideoInfo(m_dphyData.m_videoInfo);

         // Both arrays are sized to the full frame count. A frame with no start record keeps time
         // 0.
         int maxCnt = m_frameDisp.m_videoFrameCnt;
         m_videoRowSel = new bool[maxCnt];
         m_frameTime = new double[maxCnt];
         for (int rowInx = 0; rowInx < maxCnt; rowInx++)
            {
            recInx = m_dphyData.GetFrameRecInx(rowInx);
            if (recInx >= 0)
               m_frameTime[rowInx] = m_dphyMgr.GetTimeFieldValue(recInx, (int)DPhyMgr.PST.BEGINTIME);
            }

         BuildVideoGridDataTable();
         }

      public void BuildVideoGridDataTable()
         {
         int maxCnt = m_frameDisp.m_videoFrameCnt;
         // At most 500 rows are built, whatever the frame count.
         if (maxCnt > 500)
            maxCnt = 500;

         // columns
         object[] colNames = new object[]{"Frame","Sel","Time", "VC", "Type", "HAct", "VAct", "Complete", "LineTime", "FrameTime", "Hz", "View"};
         m_videoGridDataTable = new DataTable();
         for (int colInx = 0; colInx < colNames.Length; colInx++)
            {
            // Every column is typed string, so each value goes through the string branch below.
            Type type = typeof(string);
            m_videoGridDataTable.Columns.Add((string)colNames[colInx], type);
            }

         // rows
         for (int rowInx = 0; rowInx < maxCnt; rowInx++)
            {
            DataRow dr = m_videoGridDataTable.NewRow();
            for (int colInx = 0; colInx < colNames.Length; colInx++)
               {
               Type type = m_videoGridDataTable.Columns[colInx].DataType;
               if (type == typeof(string))
                  dr[(string)colNames[colInx]] = (string)GetVideoGridValue(rowInx, colInx);
               else if (type == typeof(bool))
                  dr[(string)colNames[colInx]] = (bool)GetVideoGridValue(rowInx, colInx);
               else if (type == typeof(int))
                  dr[(string)colNames[colInx]] = (int)GetVideoGridValue(rowInx, colInx);
               }
            m_videoGridDataTable.Rows.Add(dr);
            }
         // Binding replaces any earlier table, and the grid width is then fitted to the new
         // contents.
         videoGrid.DataSource = m_videoGridDataTable;
         RefreshVideoGrid();
         }
      #endregion

      #region refresh
      public void RefreshVideoGrid()
         {
         // The width is capped at 700.
         FitGridWidth(videoGrid, 600 + 100);
         }

      /// <summary>
      /// Shrinks the grid and refreshes it first, so column widths are settled before the total is
      /// measured; the final width is the column sum plus 20, at most maxWdth.
      /// </summary>
      private static void FitGridWidth(DataGridView grid, int maxWdth)
         {
         grid.Width = 10;
         grid.Refresh();
         // Mono does not size AllCells columns to newly bound values by itself.
         grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

         // The start of 20 adds room beyond the columns. Example: columns of 50, 120 and 80 give
         // 270, which is then capped at maxWdth.
         int newWdth = 20;
         for (int colInx = 0; colInx < grid.ColumnCount; colInx++)
            newWdth += grid.Columns[colInx].Width;

         grid.Width = (newWdth < maxWdth ? newWdth : maxWdth);
         grid.Refresh();
         }
      #endregion
      #endregion

      #region packets grid
      /// <summary>
      /// Applies the shared list-grid setup and full-row selection, then fills the grid.
      /// </summary>
      public void InitPacketsGrid()
         {
         InitListGrid(packetsGrid);
         packetsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
         ReInitPacketsGrid();
         }

      /// <summary>
      /// One row per entry of m_dphyData.m_packetCounts (filled by the decode): packets by VC,
      /// direction and data type, a DCS packet once more under its DCS command, and the record
      /// classes (escape, error, raw and calibration bursts) after them.
      /// </summary>
      public void ReInitPacketsGrid()  // after the capture is decoded
         {
         // Every column holds text, so counts and hex codes keep the formatting given below.
         string[] colNames = new string[]{"VC", "Dir", "Type", "DCS", "Name", "Count"};
         m_packetsGridDataTable = new DataTable();
         for (int colInx = 0; colInx < colNames.Length; colInx++)
            m_packetsGridDataTable.Columns.Add(colNames[colInx], typeof(string));

         // Entries with any bit above 0x1FF (the record classes) sort last, then by VC, type and
         // DCS value. A plain packet row has a negative arg3, so it comes before the DCS rows of
         // the same type.
         List<MyTuple<int, int, int, int>> counts = m_dphyData.m_packetCounts
            .OrderBy(c => (c.arg2 & ~0x1FF) != 0 ? 1 : 0)
            .ThenBy(c => c.arg1)
            .ThenBy(c => c.arg2)
            .ThenBy(c => c.arg3)
            .ToList();

         foreach (MyTuple<int, int, int, int> count in counts)
            {
            DataRow dr = m_packetsGridDataTable.NewRow();
            int dataType = count.arg2;
            int DCSCmd = count.arg3;

            // Record-class rows fill only Name and Count.
            if ((dataType & ~0x1FF) != 0)
               {
               // record class: the type is one flag, VC and DCS do not apply
               dr["Name"] = GetPacketClassName(dataType);
               }
            else
               {
               // A clear peripheral-owned bit means a host packet, and the low 6 bits are the data
               // type. Example: 0x39 shows as "0x39".
               bool hostPkt = (dataType & DPhyData.DT_FLAG_PERIPHERAL_OWNED) == 0;
               CmdDef cmdDef = CmdDefs.FindCmdDef(dataType & 0x3F, G.m_standard, hostPkt);

               dr["VC"] = count.arg1.ToString();
               dr["Dir"] = hostPkt ? "Host" : "Periph";
               dr["Type"] = "0x" + (dataType & 0x3F).ToString("X2");
               // DCS rows show the low byte of the command in hex, and their names are indented
               // three spaces under the packet row.
               if (DCSCmd >= 0)
                  {
                  DCSCmdDef dcsCmdDef = CmdDefs.FindDCSCmdDef(DCSCmd & 0xFF);
                  dr["DCS"] = "0x" + (DCSCmd & 0xFF).ToString("X2");
                  dr["Name"] = "   " + (dcsCmdDef != null ? dcsCmdDef.name : "Unknown DCS Cmd");
                  }
               else
                  dr["Name"] = (cmdDef != null ? cmdDef.name : "Unknown Pkt Type");
               }
            // arg4 holds the count for that entry.
            dr["Count"] = count.arg4.ToString();
            m_packetsGridDataTable.Rows.Add(dr);
            }

         packetsGrid.DataSource = m_packetsGridDataTable;
         // Sorting is turned off so the order built above is kept. Name is left-aligned, Count
         // right-aligned and all other columns centred.
         for (int colInx = 0; colInx < packetsGrid.ColumnCount; colInx++)
            {
            DataGridViewColumn col = packetsGrid.Columns[colInx];
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            col.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
            if (col.Name == "Name")
               col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            else if (col.Name == "Count")
               col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            else
               col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }
         RefreshPacketsGrid();
         }

      /// <summary>
      /// Maps one record-class flag to its label. Any other value is shown in hex, for example
      /// 0x400 as "0x400".
      /// </summary>
      private string GetPacketClassName(int dataTypeFlag)
         {
         if (dataTypeFlag == DPhyData.DT_FLAG_ESCAPE_PACKETS)
            return "LP Escape Packets";
         else if (dataTypeFlag == DPhyData.DT_FLAG_BURST_ERROR)
            return "Burst Errors";
         else if (dataTypeFlag == DPhyData.DT_FLAG_RAW_PACKETS)
            return "Raw Bursts";
         else if (dataTypeFlag == DPhyData.DT_FLAG_ALT_CAL_PACKETS)
            return "Alternate Calibration";
         else if (dataTypeFlag == DPhyData.DT_FLAG_SKEW_CAL_PACKETS)
            return "Skew Calibration";
         else if (dataTypeFlag == DPhyData.DT_FLAG_CRC_ERR_PACKETS)
            return "CRC Errors";
         else if (dataTypeFlag == DPhyData.DT_FLAG_ECC_ERR_PACKETS)
            return "ECC Errors";
         return "0x" + dataTypeFlag.ToString("X");
         }

      /// <summary>
      /// The limit is the page's client width minus the grid's left offset and a further 6.
      /// </summary>
      public void RefreshPacketsGrid()
         {
         // As for the video grid, at most the page width.
         FitGridWidth(packetsGrid, packetsPage.ClientSize.Width - packetsGrid.Left - 6);
         }
      #endregion
      }
   }
