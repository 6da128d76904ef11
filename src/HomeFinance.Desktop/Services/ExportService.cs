/*
 * Writes a list of transaction DTOs out in three forms: an Excel workbook built with ClosedXML, a
 * comma-separated text file, and a WPF FlowDocument for printing. The three methods keep no shared
 * state and can be called in any order. Each lays out the same six columns in the same order and
 * formats dates as dd.MM.yyyy. The two file exports write straight to the given path.
 * CreatePrintDocument only builds and returns the document, and it takes its totals ready-made
 * from the caller.
 */
using System.Globalization;
using System.IO;
using HomeFinance.Core.DTOs;
using HomeFinance.Core.Models;
using ClosedXML.Excel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text;

namespace HomeFinance.Desktop.Services
{
    public class ExportService
    {
        public void ExportToExcel(List<TransactionDto> transactions, string filePath)
        {
            // The workbook is disposed when the method ends, after SaveAs has written it.
            using var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("Transakcje");

            // Tytuły kolumn
            worksheet.Cell(1, 1).Value = "ID";
            worksheet.Cell(1, 2).Value = "Data";
            worksheet.Cell(1, 3).Value = "Typ";
            worksheet.Cell(1, 4).Value = "Kwota (PLN)";
            worksheet.Cell(1, 5).Value = "Kategoria";
            worksheet.Cell(1, 6).Value = "Opis";

            // Formatowanie nagłówka
            IXLRange headerRange = worksheet.Range(1, 1, 1, 6);
            // The styled header range covers exactly the six columns written above; adding a
            // column means widening this range too.
            headerRange.Style.Font.Bold = true;
            headerRange.Style.Fill.BackgroundColor = XLColor.LightBlue;
            headerRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;

            // Wypełnianie danymi
            int row = 2;
            // Data starts in row 2 and moves down one row per transaction. An empty list leaves a
            // sheet with only the header.
            foreach (var t in transactions)
            {
                worksheet.Cell(row, 1).Value = t.Id;
                worksheet.Cell(row, 2).Value = t.Date.ToString("dd.MM.yyyy");
                worksheet.Cell(row, 3).Value = t.Type.ToString();
                // The amount goes in as a number, while the date and type are written as strings.
                worksheet.Cell(row, 4).Value = t.Amount;
                worksheet.Cell(row, 5).Value = t.CategoryName;
                worksheet.Cell(row, 6).Value = t.Description;

                // Kolorowanie komórek z kwotami
                if (t.Type == TransactionType.Income)
                {
                    // Only Income gets green; every other transaction type falls to the pink
                    // branch.
                    worksheet.Cell(row, 4).Style.Fill.BackgroundColor = XLColor.LightGreen;
                }
                else
                {
                    worksheet.Cell(row, 4).Style.Fill.BackgroundColor = XLColor.LightPink;
                }

                row++;
            }

            // Automatyczne dopasowanie szerokości kolumn
            worksheet.Columns().AdjustToContents();

            // Saving comes last, so the rows and the fitted column widths are all included in the
            // file.
            workbook.SaveAs(filePath);
        }
        /// <summary>
        /// Encoding.UTF8 makes StreamWriter write a byte-order mark. Append set to false replaces
        /// any existing file.
        /// </summary>
        public void ExportToCsv(List<TransactionDto> transactions, string filePath)
        {
            using var writer = new StreamWriter(filePath, false, Encoding.UTF8);
            writer.WriteLine("ID,Data,Typ,Kwota,Kategoria,Opis");

            foreach (var t in transactions)
            {
                // Only category and description are quoted, with inner quotes doubled, so Say "hi"
                // becomes "Say ""hi""". Id, date, type and amount go unquoted. The amount uses the
                // invariant culture with two decimals, so 1234.5 is written as 1234.50 with no
                // locale comma to break the columns. Replace is called directly on category and
                // description, so both must be non-null.
                var line = $"{t.Id}," +
                          $"{t.Date:dd.MM.yyyy}," +
                          $"{t.Type}," +
                          $"{t.Amount.ToString("F2", CultureInfo.InvariantCulture)}," +
                          $"\"{t.CategoryName.Replace("\"", "\"\"")}\"," +
                          $"\"{t.Description.Replace("\"", "\"\"")}\"";
                writer.WriteLine(line);
            }
        }
        /// <summary>
        /// Builds a title, the period, the generation time, a summary and a transaction table. The
        /// totals are printed as passed in and are never recomputed from the list. N2 amounts
        /// follow the current culture.
        /// </summary>
        public FlowDocument CreatePrintDocument(
            List<TransactionDto> transactions,
            DateTime startDate,
            DateTime endDate,
            decimal totalIncome,
            decimal totalExpense,
            decimal balance)
        {
            var document = new FlowDocument
            {
                PagePadding = new Thickness(50),
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 12
            };

            // Nagłówek
            var header = new Paragraph(new Run("HomeFinance - Raport Transakcji"))
            {
                FontSize = 24,
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 20)
            };
            document.Blocks.Add(header);

            // Daty
            var datePara = new Paragraph
            {
                FontSize = 11,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 30)
            };
            // The newline at the end of this run puts the generation time on its own line within
            // the same paragraph.
            datePara.Inlines.Add(new Run($"Okres: {startDate:dd.MM.yyyy} - {endDate:dd.MM.yyyy}\n")
            {
                FontWeight = FontWeights.Bold
            });
            // DateTime.Now is local time, taken when the document is built, not when it is
            // printed.
            datePara.Inlines.Add(new Run($"Data wygenerowania: {DateTime.Now:dd.MM.yyyy HH:mm}"));
            document.Blocks.Add(datePara);

            // Podsumowanie
            var summaryHeader = new Paragraph(new Run("Podsumowanie"))
            {
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 10)
            };
            document.Blocks.Add(summaryHeader);

            var summaryPara = new Paragraph();
            summaryPara.Inlines.Add(new Run("Całkowite przychody: ")
            {
                FontWeight = FontWeights.SemiBold
            });
            summaryPara.Inlines.Add(new Run($"{totalIncome:N2} PLN")
            {
                Foreground = Brushes.Green,
                FontWeight = FontWeights.Bold
            });
            summaryPara.Inlines.Add(new LineBreak());
            summaryPara.Inlines.Add(new Run("Całkowite wydatki: ")
            {
                FontWeight = FontWeights.SemiBold
            });
            summaryPara.Inlines.Add(new Run($"{totalExpense:N2} PLN")
            {
                Foreground = Brushes.Red,
                FontWeight = FontWeights.Bold
            });
            summaryPara.Inlines.Add(new LineBreak());
            summaryPara.Inlines.Add(new Run("Saldo: ")
            {
                FontWeight = FontWeights.SemiBold
            });
            // A balance of exactly zero counts as non-negative and shows in dark blue; only
            // negative values turn dark red.
            summaryPara.Inlines.Add(new Run($"{balance:N2} PLN")
            {
                Foreground = balance >= 0 ? Brushes.DarkBlue : Brushes.DarkRed,
                FontWeight = FontWeights.Bold,
                FontSize = 14
            });
            summaryPara.Margin = new Thickness(0, 0, 0, 30);
            document.Blocks.Add(summaryPara);

            // Lista transakcji
            var transactionHeader = new Paragraph(new Run("Lista transakcji"))
            {
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 10)
            };
            document.Blocks.Add(transactionHeader);

            // Tabela transakcji
            var table = new Table
            {
                CellSpacing = 0,
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1)
            };

            // Definicja kolumn
            table.Columns.Add(new TableColumn { Width = new GridLength(40) });   // ID
            // These fixed widths, together with the ID column above, total 570 device-independent
            // units. Their order must match the order in which cells are added to each row.
            table.Columns.Add(new TableColumn { Width = new GridLength(80) });   // Data
            table.Columns.Add(new TableColumn { Width = new GridLength(70) });   // Typ
            table.Columns.Add(new TableColumn { Width = new GridLength(80) });   // Kwota
            table.Columns.Add(new TableColumn { Width = new GridLength(100) });  // Kategoria
            table.Columns.Add(new TableColumn { Width = new GridLength(200) });  // Opis

            // Nagłówek tabeli
            var rowGroup = new TableRowGroup();
            var headerRow = new TableRow { Background = Brushes.LightGray };

            // The isHeader flag makes these cells bold and centred. The light gray background
            // comes from the row itself.
            headerRow.Cells.Add(CreateTableCell("ID", true));
            headerRow.Cells.Add(CreateTableCell("Data", true));
            headerRow.Cells.Add(CreateTableCell("Typ", true));
            headerRow.Cells.Add(CreateTableCell("Kwota (PLN)", true));
            headerRow.Cells.Add(CreateTableCell("Kategoria", true));
            headerRow.Cells.Add(CreateTableCell("Opis", true));

            rowGroup.Rows.Add(headerRow);

            // Wiersze danych
            foreach (var transaction in transactions)
            {
                // The shading check reads the row count before this row is added, and that count
                // includes the header. The first data row sees 1 and stays plain, the second sees
                // 2 and gets WhiteSmoke.
                var row = new TableRow();

                // Co drugi wiersz podświetlony
                if (rowGroup.Rows.Count % 2 == 0)
                {
                    row.Background = Brushes.WhiteSmoke;
                }

                row.Cells.Add(CreateTableCell(transaction.Id.ToString()));
                row.Cells.Add(CreateTableCell(transaction.Date.ToString("dd.MM.yyyy")));
                row.Cells.Add(CreateTableCell(transaction.Type.ToString()));

                var amountCell = CreateTableCell($"{transaction.Amount:N2}");
                // Same rule as the Excel export: Income is green and every other type is red, and
                // both are semi-bold.
                if (transaction.Type == TransactionType.Income)
                {
                    amountCell.Foreground = Brushes.Green;
                    amountCell.FontWeight = FontWeights.SemiBold;
                }
                else
                {
                    amountCell.Foreground = Brushes.Red;
                    amountCell.FontWeight = FontWeights.SemiBold;
                }
                row.Cells.Add(amountCell);

                row.Cells.Add(CreateTableCell(transaction.CategoryName));
                row.Cells.Add(CreateTableCell(transaction.Description));

                rowGroup.Rows.Add(row);
            }

            // One row group holds the header and all data rows, so the header is always the
            // group's first row.
            table.RowGroups.Add(rowGroup);
            document.Blocks.Add(table);

            return document;
        }
        /// <summary>
        /// Wraps the text in a single-run paragraph with 5-unit padding and a thin gray border.
        /// Header cells are also bold and centred.
        /// </summary>
        private TableCell CreateTableCell(string text, bool isHeader = false)
        {
            var cell = new TableCell(new Paragraph(new Run(text)))
            {
                Padding = new Thickness(5),
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(0.5)
            };

            if (isHeader)
            {
                cell.FontWeight = FontWeights.Bold;
                cell.TextAlignment = TextAlignment.Center;
            }

            return cell;
        }
    }
}
