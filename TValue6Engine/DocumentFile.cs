/*
 * Saves and loads a document as one XML tree. The TValueDocument root carries Format and Version
 * attributes, a CashFlowMatrix element with one Line child per cash-flow line, and the two
 * settings blocks, which serialize themselves through ToXml and FromXml. Refusal decides
 * beforehand whether a format may be written, and Write then builds the whole tree and saves it in
 * one call. Read parses and checks everything into locals and LineData records inside one try,
 * then refills the settings and the matrix. Numbers travel as invariant round-trip text, and
 * events are found again by ID and name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EllaLinSoftware.TValue6Engine.Enums;

namespace EllaLinSoftware.TValue6Engine
{
    /// <summary>
    /// The document files. TV6 and TV5 are the same plain XML (the Format attribute names which,
    /// Version the layout) holding the matrix, its lines and the document's settings; TV4 files
    /// are read the same way and never written.
    /// </summary>
    internal static class DocumentFile
    {
        /// <summary>
        /// Every saved file gets this value, and Read rejects any file whose Version attribute is
        /// greater; equal or lower versions are accepted.
        /// </summary>
        private const int Version = 1;

        /// <summary>The format a path names: its extension, upper case, without the dot.</summary>
        internal static string FormatOf(string path)
        {
            // GetExtension returns null for a null path, and the ?? turns that into an empty
            // string, which Refusal's default case rejects; for example, "loan.tv5" gives "TV5".
            return (Path.GetExtension(path) ?? "").TrimStart('.').ToUpperInvariant();
        }

        /// <summary>
        /// Why the document cannot be written in this format, or null when it can. TValue 5 files
        /// have no points-and-fees lines (TValue 6 added them, TV6-2102), so a document with one
        /// cannot go to TV5; everything else it can.
        /// </summary>
        internal static string Refusal(TValueDocument doc, string format)
        {
            // The cases match exact upper-case text, the form that FormatOf yields.
            switch (format)
            {
                case "TV6":
                    return null;
                case "TV5":
                    // One points-and-fees line anywhere in the matrix is enough to refuse TV5.
                    if (doc.CashFlowMatrix.CashFlowLines.Any(line => line.SpecialSeriesType == TVSpecialSeriesType.PointsAndFees))
                        return "This document has a points-and-fees line, which TValue 5 files cannot hold, so it cannot be saved in TValue 5 format. Save it as a TValue 6 file instead. [E 434]";
                    return null;
                case "TV4":
                    return "TValue 4 files can be opened but not saved. Save the document as a TValue 6 or TValue 5 file. [E 2101]";
                default:
                    return "A document can be saved only as a TValue 6 (.TV6) or TValue 5 (.TV5) file. [E 2101]";
            }
        }

        internal static void Write(TValueDocument doc, string path, string format)
        {
            CashFlowMatrix matrix = doc.CashFlowMatrix;
            // The rounding line is stored as its list index. IndexOf gives -1 when RoundingLine is
            // null or not in the list, and Read turns that back into null.
            XElement matrixElement = new XElement("CashFlowMatrix",
                new XAttribute("Label", matrix.Label),
                new XAttribute("NominalAnnualRate", Text(matrix.NominalAnnualRate)),
                new XAttribute("Compounding", matrix.Compounding),
                new XAttribute("RoundingAdjustment", Text(matrix.RoundingAdjustment)),
                new XAttribute("RoundingLine", matrix.CashFlowLines.IndexOf(matrix.RoundingLine)));
            foreach (CashFlowLine line in matrix.CashFlowLines)
            {
                matrixElement.Add(new XElement("Line",
                    new XAttribute("EventID", line.CustomEvent == null ? -1 : line.CustomEvent.ID),
                    new XAttribute("Event", line.CustomEvent == null ? "" : line.CustomEvent.Name ?? ""),
                    new XAttribute("Amount", Text(line.Amount)),
                    new XAttribute("Number", line.Number),
                    new XAttribute("Date", line.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    new XAttribute("Period", line.Period),
                    new XAttribute("NominalAnnualRate", Text(line.NominalAnnualRate)),
                    new XAttribute("EventRateCompounding", line.EventRateCompounding),
                    new XAttribute("SpecialSeriesType", line.SpecialSeriesType),
                    new XAttribute("PrepaidInterestDays", line.PointsAndFeesSeriesInfo_PrepaidInterestDays)));
            }

            XElement root = new XElement("TValueDocument",
                new XAttribute("Format", format),
                new XAttribute("Version", Version),
                matrixElement,
                new XElement("CashFlowSettings", doc.CashFlowSettings.ToXml()),
                new XElement("ComputeSettings", doc.ComputeSettings.ToXml()));
            // Save creates the file or overwrites any file already at path.
            new XDocument(root).Save(path);
        }

        /// <summary>
        /// Reads a file into the document. Everything is parsed and checked before the document
        /// changes, so a file that cannot be read leaves it as it was.
        /// </summary>
        internal static void Read(TValueDocument doc, string path)
        {
            XElement root;
            XElement matrixElement;
            XElement cashFlowSettings, computeSettings;
            List<LineData> lines = new List<LineData>();
            string label;
            double rate, adjustment;
            int roundingLine;
            TVCompoundPeriod compounding;
            try
            {
                // Malformed XML throws here and is wrapped by the catch below.
                root = XDocument.Load(path).Root;
                string format = (string)root.Attribute("Format");
                // The || checks run left to right, so Version is read only when the name and
                // Format pass. A missing Version attribute makes the int cast throw, which becomes
                // the general read error.
                if (root.Name != "TValueDocument" || (format != "TV6" && format != "TV5" && format != "TV4")
                    || (int)root.Attribute("Version") > Version)
                    throw new InvalidDataException("This file is not a TValue document that this version can read. [E 2001]");

                matrixElement = root.Element("CashFlowMatrix");
                // First() throws when a settings block has no child, and a missing block throws as
                // well; both end as InvalidDataException.
                cashFlowSettings = root.Element("CashFlowSettings").Elements().First();
                computeSettings = root.Element("ComputeSettings").Elements().First();
                // Only Label may be missing, and it becomes empty; the int casts and parsers throw
                // on any other missing attribute.
                label = (string)matrixElement.Attribute("Label") ?? "";
                rate = Number(matrixElement, "NominalAnnualRate");
                CashFlowLine.CheckRate(rate);
                compounding = ParseEnum<TVCompoundPeriod>(matrixElement, "Compounding");
                adjustment = Number(matrixElement, "RoundingAdjustment");
                roundingLine = (int)matrixElement.Attribute("RoundingLine");
                // Lines are kept in file order, so the stored RoundingLine index points at the
                // same line after loading.
                foreach (XElement e in matrixElement.Elements("Line"))
                {
                    LineData line = new LineData
                    {
                        EventID = (int)e.Attribute("EventID"),
                        EventName = (string)e.Attribute("Event"),
                        Amount = Number(e, "Amount"),
                        Number = (int)e.Attribute("Number"),
                        Date = DateTime.ParseExact((string)e.Attribute("Date"), "yyyy-MM-dd", CultureInfo.InvariantCulture),
                        Period = ParseEnum<TVEventPeriod>(e, "Period"),
                        NominalAnnualRate = Number(e, "NominalAnnualRate"),
                        EventRateCompounding = ParseEnum<TVCompoundPeriod>(e, "EventRateCompounding"),
                        SpecialSeriesType = ParseEnum<TVSpecialSeriesType>(e, "SpecialSeriesType"),
                        PrepaidInterestDays = (int)e.Attribute("PrepaidInterestDays")
                    };
                    CashFlowLine.CheckAmount(line.Amount);
                    CashFlowLine.CheckDate(line.Date);
                    CashFlowLine.CheckRate(line.NominalAnnualRate);
                    // Number must be between 1 and MaxNumber. The FormatException only signals
                    // failure, and the catch replaces it with a general read error.
                    if (line.Number < 1 || line.Number > CashFlowLine.MaxNumber || line.PrepaidInterestDays < 0)
                        throw new FormatException();
                    lines.Add(line);
                }
            }
            catch (Exception ex) when (!(ex is InvalidDataException))
            {
                throw new InvalidDataException("The file could not be read as a TValue document. [E 2001]", ex);
            }

            // The settings load before the lines so that the events lookup below sees the custom
            // events from the file.
            doc.CashFlowSettings.FromXml(cashFlowSettings);
            doc.ComputeSettings.FromXml(computeSettings);

            CashFlowMatrix matrix = doc.CashFlowMatrix;
            // Clear empties the matrix first, so the file's lines replace the old ones instead of
            // adding to them.
            matrix.CashFlowLines.Clear();
            matrix.Label = label;
            matrix.NominalAnnualRate = rate;
            matrix.Compounding = compounding;
            IEnumerable<CustomEvent> events = doc.CashFlowSettings.CustomEvents;
            foreach (LineData data in lines)
            {
                CashFlowLine line = matrix.CashFlowLines.Add();
                // Events are matched in three tries: ID and name together, then ID alone, then
                // name alone; a line with no match gets a null event. Example: a line saved with
                // ID 7 "Payment", where event 7 is now named "Pmt" and event 9 is "Payment", gets
                // event 7.
                line.CustomEvent = events.FirstOrDefault(ev => ev.ID == data.EventID && ev.Name == data.EventName)
                    ?? events.FirstOrDefault(ev => ev.ID == data.EventID)
                    ?? events.FirstOrDefault(ev => ev.Name == data.EventName);
                line.Amount = data.Amount;
                line.Number = data.Number;
                line.Date = data.Date;
                line.Period = data.Period;
                line.NominalAnnualRate = data.NominalAnnualRate;
                line.EventRateCompounding = data.EventRateCompounding;
                line.SpecialSeriesType = data.SpecialSeriesType;
                line.PointsAndFeesSeriesInfo_PrepaidInterestDays = data.PrepaidInterestDays;
            }
            // After the lines, whose setters drop it.
            matrix.RoundingAdjustment = adjustment;
            // An index outside the loaded lines, including the -1 written for no rounding line,
            // gives null instead of throwing.
            matrix.RoundingLine = roundingLine >= 0 && roundingLine < lines.Count ? matrix.CashFlowLines[roundingLine] : null;
        }

        private static string Text(double value)
        {
            // "R" writes text that parses back to the same double, and the invariant culture keeps
            // '.' as the decimal separator whatever the machine's locale.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static double Number(XElement e, string name)
        {
            // NumberStyles.Float accepts a sign and an exponent, such as "1.5E-05"; a missing
            // attribute gives null, and the parse throws.
            return double.Parse((string)e.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static T ParseEnum<T>(XElement e, string name) where T : struct
        {
            T value;
            // TryParse also accepts numeric text such as "42" and returns an undefined value for
            // it; IsDefined rejects that. A null string makes TryParse return false.
            if (!System.Enum.TryParse((string)e.Attribute(name), out value) || !System.Enum.IsDefined(typeof(T), value))
                throw new FormatException();
            return value;
        }

        /// <summary>
        /// Holds one fully parsed and checked line, so the matrix is not touched until every line
        /// in the file has passed.
        /// </summary>
        private class LineData
        {
            public int EventID;
            public string EventName;
            public double Amount;
            public int Number;
            public DateTime Date;
            public TVEventPeriod Period;
            public double NominalAnnualRate;
            public TVCompoundPeriod EventRateCompounding;
            public TVSpecialSeriesType SpecialSeriesType;
            public int PrepaidInterestDays;
        }
    }
}
