/*
 * A variant of the digital-input view model for seven inputs. It polls every 500 ms, adds both
 * settings items numbered 5-40 as separate relays, and decodes states with its own bit layout. No
 * relay gets extended settings here, so PlotRelay stays null and the base class skips the plot and
 * its register reads and writes.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Xml;
using Configurator;
using modernFVC.Views;

namespace modernFVC.ViewModels
{
    public class DigitalViewModel3: DigitalViewModel
    {
        /// <summary>
        /// The InitRelays override has already run from the base constructor before this body sets
        /// UpdateTime, so it must not depend on anything set here.
        /// </summary>
        public DigitalViewModel3(Device cfg, UiThread uiThread) : base(cfg, uiThread)
        {
            UpdateTime = TimeSpan.FromMilliseconds(500);
        }

        protected override void InitRelays()
        {
            var item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-10']");
            AddToRelays(Relays, item);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-11']");
            AddToRelays(Relays, item);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-12']");
            AddToRelays(Relays, item);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-13']");
            AddToRelays(Relays, item);
            item = (XmlElement) cfg.settings.SelectSingleNode("//item[@number='5-15']");
            AddToRelays(Relays, item);
            // SelectNodes returns every match, and the first and second 5-40 items become relays 5
            // and 6. If fewer exist, the indexer returns null and AddToRelays skips that entry.
            var itemes = cfg.settings.SelectNodes("//item[@number='5-40']");
            item = (XmlElement)itemes?[0];
            AddToRelays(Relays, item);
            item = (XmlElement)itemes?[1];
            AddToRelays(Relays, item);
        }

        /// <summary>
        /// Returns false while SetupNumber is Undefined, when no feeder opens, on cancellation or
        /// after a reported error; it returns true only after all seven states are set.
        /// </summary>
        protected override bool UpdateRelaysState(CancellationToken token = default)
        {
            var success = false;
            if (SetupNumber == SetupN.Undefined) return success;
            df = cfg.OpenFeeder();
            if (df != null)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    df.SetChangeingSetup(SetupNumber);
                    token.ThrowIfCancellationRequested();
                    // Inputs 0 to 3 (5-10 to 5-13) map to bits 5 down to 2 of this word, 5-15
                    // (terminal 33) to bit 0.
                    var bits = new BitArray(BitConverter.GetBytes(df.ReadUInt16(16599)));
                    Relays.ElementAt(0).State = bits[5];
                    Relays.ElementAt(1).State = bits[4];
                    Relays.ElementAt(2).State = bits[3];
                    Relays.ElementAt(3).State = bits[2];
                    Relays.ElementAt(4).State = bits[0];
                    token.ThrowIfCancellationRequested();
                    // 24 is 16 + 8 and sets both relays (the two 5-40 entries). 16 sets only
                    // relay 5 and 8 only relay 6. Any other value, for example 17, clears both.
                    var setting = df.ReadInt16(16709);
                    Relays.ElementAt(5).State = setting == 16 || setting == 24;
                    Relays.ElementAt(6).State = setting == 8 || setting == 24;
                    success = true;
                }
                catch (OperationCanceledException)
                {
                    df.Uninit();
                }
                catch (Exception ex)
                {
                    MessageWindow.Show(ex.Message, "Ошибка");
                }
                finally
                {
                    df?.Uninit();
                }
            }
            return success;
        }
    }
}
