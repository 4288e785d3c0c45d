/*
 * Reads an embedded XML resource of device faults into a list of ErrorMessage objects, each marked
 * as an alarm or a warning and carrying a code, id, description, note and list of causes. Load
 * picks the resource by device type and walks the root's direct children. It keeps only elements
 * named error or warning, in any case, and reads their child elements by name. CleanString
 * collapses whitespace in the free-text fields, and ErrorMessage and Cause hold the results with
 * ToString overrides for display.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Configurator;

namespace modernFVC.Views.m01
{
    public static class ErrorMessages
    {
        public static List<ErrorMessage> Load(DeviceType deviceType)
        {
            var result = new List<ErrorMessage>();

            // Only fvc_m01 gets errors_m01; every other device type falls back to errors_m01_3.
            string xmlContent = deviceType == DeviceType.fvc_m01 ? Properties.Resources.errors_m01 : Properties.Resources.errors_m01_3;

            var doc = new XmlDocument();
            // LoadXml throws on malformed content, and nothing here catches it, so the exception
            // reaches the caller of Load.
            doc.LoadXml(xmlContent);

            var root = doc.DocumentElement;
            if (root == null)
                return result;

            foreach (XmlNode node in root.ChildNodes)
            {
                // Comments, whitespace and other non-element nodes under the root are skipped.
                if (node.NodeType != XmlNodeType.Element)
                    continue;

                MessageType type;
                switch (node.Name.ToLower())
                {
                    case "error":
                        type = MessageType.Alarm;
                        break;
                    case "warning":
                        type = MessageType.Warning;
                        break;
                    // Any other element name, such as "info", skips the whole node rather than
                    // getting a default type.
                    default:
                        continue;
                }

                // A missing code element leaves Code null, while missing description or note
                // elements give string.Empty through CleanString. Code is only trimmed, so inner
                // line breaks stay in it.
                var message = new ErrorMessage
                {
                    Type = type,
                    Code = node.SelectSingleNode("code")?.InnerText.Trim(),
                    Description = CleanString(node.SelectSingleNode("description")?.InnerText.Trim()),
                    Note = CleanString(node.SelectSingleNode("note")?.InnerText.Trim())
                };

                // When id is missing or not an integer, Id keeps its default 0, so a stored 0
                // cannot tell an absent id from a real id of 0.
                if (int.TryParse(node.SelectSingleNode("id")?.InnerText.Trim(), out var id))
                {
                    message.Id = id;
                }

                var causesNode = node.SelectSingleNode("causes");
                if (causesNode != null)
                {
                    foreach (XmlNode causeNode in causesNode.ChildNodes)
                    {
                        // Only direct children named cause, in any case, become Cause objects;
                        // other elements under causes are ignored.
                        if (causeNode.NodeType == XmlNodeType.Element && causeNode.Name.Equals("cause", StringComparison.OrdinalIgnoreCase))
                        {
                            var cause = new Cause
                            {
                                Reason = CleanString(causeNode.SelectSingleNode("reason")?.InnerText.Trim()),
                                Solution = CleanString(causeNode.SelectSingleNode("solution")?.InnerText.Trim())
                            };
                            message.Causes.Add(cause);
                        }
                    }
                }

                result.Add(message);
            }
            return result;
        }

        private static string CleanString(string input)
        {
            // Example: "  Short\n\tcircuit  " becomes "Short circuit", and null or all-whitespace
            // input becomes "".
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            // Удаляем возвраты каретки, табуляцию и лишние пробелы
            return System.Text.RegularExpressions.Regex.Replace(input, @"\s+", " ").Trim();
        }
    }

    public class ErrorMessage
    {

        /// <summary>
        /// Starts as an empty list so Load can Add without a null check and ErrorWindow can read
        /// Count.
        /// </summary>
        public List<Cause> Causes { get; set; } = new List<Cause>();
        public string Code { get; set; }
        public int Id { get; set; }
        public string Description { get; set; }
        public MessageType Type { get; set; }
        public string Note { get; set; }

        public override string ToString()
        {
            return $"{Code}: {Description}";
        }
    }

    public enum MessageType { Alarm, Warning }

    public class Cause
    {
        public string Reason { get; set; }
        public string Solution { get; set; }

        public override string ToString()
        {
            return $"Reason: {Reason}, Solution: {Solution}";
        }
    }
}
