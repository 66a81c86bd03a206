// Stand-in for the report engine (CrystalDecisions.CrystalReports.Engine): only the members this
// project calls. The .rpt layouts are not rebuilt: Export and ExportToStream write a small valid PDF
// that names the report and the parameter values it was given.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class Section
    {
    }

    public class Sections
    {
        private readonly List<Section> items = new List<Section>();

        public Section this[int index]
        {
            get
            {
                while (items.Count <= index)
                    items.Add(new Section());
                return items[index];
            }
        }
    }

    public class ReportDefinition
    {
        private readonly Sections sections = new Sections();

        public Sections Sections { get { return sections; } }
    }

    public class ReportDocument : Component
    {
        private readonly ReportDefinition definition = new ReportDefinition();
        private readonly ExportOptions exportOptions = new ExportOptions();
        private readonly SortedDictionary<int, object> parameters = new SortedDictionary<int, object>();

        public ReportDefinition ReportDefinition { get { return definition; } }

        public ExportOptions ExportOptions { get { return exportOptions; } }

        public virtual string ResourceName { get; set; }

        public void SetParameterValue(int index, object value)
        {
            parameters[index] = value;
        }

        /// <summary>
        /// In this stub formatType is ignored and the stream always holds the same summary PDF,
        /// whereas the library renders the report in the format asked for.
        /// </summary>
        public Stream ExportToStream(ExportFormatType formatType)
        {
            MemoryStream ms = new MemoryStream(Pdf());
            return ms;
        }

        public void Export()
        {
            DiskFileDestinationOptions disk = exportOptions.DestinationOptions as DiskFileDestinationOptions;
            // Only disk destinations are handled here; the library can also export to its other
            // destination types.
            if (exportOptions.ExportDestinationType != ExportDestinationType.DiskFile || disk == null)
                throw new InvalidOperationException("Export destination not supported");
            File.WriteAllBytes(disk.DiskFileName, Pdf());
        }

        /// <summary>
        /// Close here only forgets the parameter values, whereas the library's Close releases the
        /// loaded report.
        /// </summary>
        public void Close()
        {
            parameters.Clear();
        }

        private byte[] Pdf()
        {
            List<string> lines = new List<string>();
            lines.Add("Report: " + (ResourceName ?? GetType().Name));
            foreach (KeyValuePair<int, object> p in parameters)
                lines.Add("Parameter " + p.Key + ": " + Convert.ToString(p.Value));

            StringBuilder text = new StringBuilder("BT /F1 12 Tf 50 800 Td 14 TL");
            foreach (string line in lines)
                text.Append(" (").Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '");
            text.Append(" ET");

            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + Encoding.GetEncoding(28591).GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
        }
    }

    public class ReportClass : ReportDocument
    {
        public virtual bool NewGenerator { get; set; }

        public virtual string FullResourceName { get; set; }
    }
}
