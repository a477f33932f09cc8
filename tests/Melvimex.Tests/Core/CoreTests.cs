/*
 * Checks four core pieces without any network: the string metrics exporter fed by an OpenTelemetry
 * meter provider, the helper that turns an amount and a unit into a time construct or a date, the
 * secure data encryptor's round trip and tamper check, and the attachment builder writing stream
 * data to a file. Each test builds what it needs and shares no state with the others.
 */
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System;
using Melvimex.Core.Message.Builder;
using Melvimex.Core.Metrics;
using Melvimex.Core.Security.Exception;
using Melvimex.Core.Security.Service;
using Melvimex.Core.Time.Model;
using OpenTelemetry;
using OpenTelemetry.Metrics;
using Xunit;

namespace Melvimex.Tests.Core
{
    /// <summary>
    /// Core (part 004): the metrics exporter the add-in logs its usage counts and durations with.
    /// </summary>
    public class CoreTests
    {
        [Fact]
        public void Metrics_exporter_keeps_counts_and_durations_per_event()
        {
            // The exporter is read only after the provider is disposed; the reader hands collected
            // metrics to it.
            var exporter = new StringMetricsExporter();
            using var meter = new Meter("Melvimex.Tests.Core");
            // The provider collects only from meters added by name, so the test meter is
            // registered here.
            using (var provider = Sdk.CreateMeterProviderBuilder()
                       .AddMeter(meter.Name)
                       .AddReader(new BaseExportingMetricReader(exporter))
                       .Build())
            {
                var events = meter.CreateCounter<long>("events");
                var durations = meter.CreateHistogram<double>("durations", "ms");
                // Counts for one tag value add up: 2 + 1 gives send 3, while open stays at 1.
                events.Add(2, new KeyValuePair<string, object>("event", "send"));
                events.Add(1, new KeyValuePair<string, object>("event", "send"));
                events.Add(1, new KeyValuePair<string, object>("event", "open"));
                // Durations of 10 and 30 ms for send give count 2, mean (10 + 30) / 2 = 20 and max
                // 30.
                durations.Record(10, new KeyValuePair<string, object>("event", "send"));
                durations.Record(30, new KeyValuePair<string, object>("event", "send"));

                // Makes the reader collect and export now, so the exporter holds the values before
                // the provider is disposed.
                provider.ForceFlush();
            }

            var metrics = exporter.GetMetricsAsDictionary();
            // Entries are keyed by meter name and instrument name joined with a dot; counter
            // totals sit under counts, keyed by the event tag's value.
            var counts = (Dictionary<string, long>)((Dictionary<string, object>)metrics["Melvimex.Tests.Core.events"])["counts"];
            Assert.Equal(3, counts["send"]);
            Assert.Equal(1, counts["open"]);

            // Histogram figures sit under histograms, one dictionary per event tag value, holding
            // count, mean and max.
            var histograms = (Dictionary<string, Dictionary<string, object>>)((Dictionary<string, object>)metrics["Melvimex.Tests.Core.durations"])["histograms"];
            Assert.Equal(2L, histograms["send"]["count"]);
            Assert.Equal(20.0, histograms["send"]["mean"]);
            Assert.Equal(30.0, histograms["send"]["max"]);
            // The formatted text lists each tag value with its total, as in send: 3.
            Assert.Contains("send: 3", exporter.GetFormattedMetrics());
        }

        [Fact]
        public void Expiry_period_becomes_a_construct_in_its_unit_and_a_date_that_far_ahead()
        {
            // 3 with Day gives back Day and 3; a null amount gives null instead of a construct.
            var construct = ETimeConstructHelper.GetTimeConstruct(3, TimeConstructType.Day);

            Assert.Equal(TimeConstructType.Day, construct.GetCorrectTimeConstruct());
            Assert.Equal(3, construct.GetCorrectTimeValue());
            Assert.Null(ETimeConstructHelper.GetTimeConstruct(null, TimeConstructType.Week));

            // Two weeks ahead is 14 days from now; the range allows for time passing between the
            // call and the check.
            var expiry = ETimeConstructHelper.ToDateOffset(2, TimeConstructType.Week).Value;
            Assert.InRange((expiry - DateTimeOffset.Now).TotalDays, 13.9, 14.1);
        }

        [Fact]
        public void Secure_data_decrypts_to_what_was_encrypted_and_refuses_altered_data()
        {
            // A fresh GUID in the first argument keeps this key apart from any other run's.
            var key = SecureDataEncryptor.GetKey("tests-" + Guid.NewGuid().ToString("N"), "token");

            var encrypted = SecureDataEncryptor.Encrypt(key, "refresh token 1");
            Assert.Equal("refresh token 1", SecureDataEncryptor.Decrypt(key, encrypted));

            var bytes = Convert.FromBase64String(encrypted);
            // Flipping bits in one byte in the middle of the ciphertext must make Decrypt throw
            // its own exception rather than return altered text.
            bytes[bytes.Length / 2] ^= 0x5A;
            Assert.Throws<SecureDataDecryptionException>(() => SecureDataEncryptor.Decrypt(key, Convert.ToBase64String(bytes)));
        }

        [Fact]
        public void Attachment_built_from_data_alone_is_written_to_a_file()
        {
            // Built from a stream alone with no name: the data is expected in a file at
            // attachment.Path, and DisplayName stays null.
            var attachment = new AttachmentBuilder().Build(new System.IO.MemoryStream(new byte[] { 1, 2, 3 }));

            Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes(attachment.Path));
            Assert.Null(attachment.DisplayName);
        }
    }
}
