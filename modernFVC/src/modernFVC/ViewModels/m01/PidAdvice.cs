using System.Collections.Generic;
using System.Globalization;

namespace modernFVC.Perform
{
    /// <summary>
    /// One message shown under the PID settings.
    /// </summary>
    public class PidNote
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// Advice and write permissions of the M01 PID page, from the values the project holds
    /// (-1 = not read yet).
    /// </summary>
    public static class PidAdvice
    {
        /// <summary>1.01: start/stop over RS-485.</summary>
        public const int StartSourceRs485 = 2;
        /// <summary>1.02: the frequency comes from the PID controller.</summary>
        public const int FrequencySourcePid = 8;
        /// <summary>5.41: AI1 takes a 4–20 mA signal.</summary>
        public const int Ai1Current4To20 = 1;
        /// <summary>13.00: setpoint from parameter 13.01 (register 3329).</summary>
        public const int SetpointFromPanel = 0;
        /// <summary>13.00: setpoint over RS-485 (register 12296).</summary>
        public const int SetpointFromRs485 = 6;
        /// <summary>13.03: feedback over RS-485 (register 12297).</summary>
        public const int FeedbackFromRs485 = 2;

        public static List<PidNote> Build(int startSource, int frequencySource, int ai1SignalType, double ai1LowerLimit)
        {
            var notes = new List<PidNote>();
            if (startSource >= 0 && startSource != StartSourceRs485)
                notes.Add(new PidNote { Text = "Пуск и останов с этой страницы работают только при 1.01 = 2 (RS-485)." });
            if (frequencySource >= 0 && frequencySource != FrequencySourcePid)
                notes.Add(new PidNote { Text = "ПИД-регулятор задаёт частоту только при 1.02 = 8 (ПИД-регулятор)." });
            if (ai1SignalType == Ai1Current4To20 && ai1LowerLimit == 0)
                notes.Add(new PidNote { Text = "AI1 настроен на 4–20 мА, а нижний предел 5.50 равен 0: обрыв датчика не будет обнаружен." });
            return notes;
        }

        public static bool CanWriteSetpoint(int mode)
        {
            return mode == SetpointFromPanel || mode == SetpointFromRs485;
        }

        public static string SetpointHint(int mode)
        {
            if (mode < 0) return "Режим уставки (13.00) не прочитан.";
            if (mode == SetpointFromPanel) return "Уставка записывается в параметр 13.01.";
            if (mode == SetpointFromRs485) return "Уставка передаётся по RS-485 (регистр 12296).";
            return "Уставка берётся из источника, выбранного в 13.00; запись отсюда невозможна.";
        }

        public static bool CanWriteFeedback(int source)
        {
            return source == FeedbackFromRs485;
        }

        public static string FeedbackHint(int source)
        {
            if (source < 0) return "Источник обратной связи (13.03) не прочитан.";
            if (source == FeedbackFromRs485) return "Обратная связь передаётся по RS-485 (регистр 12297).";
            return "Обратная связь берётся из источника, выбранного в 13.03; запись отсюда невозможна.";
        }

        /// <summary>
        /// The setpoint to show: the project value of 13.01 when the setpoint comes from it,
        /// otherwise null (the field keeps what the user typed).
        /// </summary>
        public static double? ShownSetpoint(int mode, double panelValue)
        {
            if (mode == SetpointFromPanel && panelValue >= 0) return panelValue;
            return null;
        }

        /// <summary>
        /// A raw register value as the project stores it: scaled by the item's "mul" (empty = 1),
        /// in invariant culture, e.g. raw 1234 with mul 0.1 gives "123.4".
        /// </summary>
        public static string ProjectReading(int raw, string mul)
        {
            if (string.IsNullOrEmpty(mul)) return raw.ToString(CultureInfo.InvariantCulture);
            double factor = double.Parse(mul, CultureInfo.InvariantCulture);
            return (raw * factor).ToString(CultureInfo.InvariantCulture);
        }
    }
}
