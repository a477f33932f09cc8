/*
 * Tests the internal utilities: backend name resolution from the configured API address, the copy
 * stream with separate reading and writing ends, the counting stream, the buffered stream
 * splitter, incoming identifier equality, per-bucket persistent data files and the cancelable task
 * runner. CopyStream and CountingStream are created by reflection from the assembly that holds
 * BackendNameResolver. The persistent-data and cancelable-task tests need a task scheduler, and
 * the persistent-data test also a logger, in the shared MelvimexCore locator. Each registers one
 * only when the slot is empty, so an instance set earlier in the process is reused.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Common.Utils;
using Melvimex.Configuration;
using Melvimex.Internal.Utils;
using Microsoft.Extensions.Options;
using Xunit;

namespace Melvimex.Tests.Internal
{
    /// <summary>
    /// Part 013 (Melvimex.Internal): backend name resolution, the streams the file upload rests on, persistent data.
    /// </summary>
    public class InternalTests
    {
        /// <summary>
        /// Options monitor that returns the value it was built with for every name. OnChange
        /// returns null and never calls the listener, so the resolver sees a configuration that
        /// does not change.
        /// </summary>
        private sealed class FixedOptions<T> : IOptionsMonitor<T>
        {
            public FixedOptions(T value) => CurrentValue = value;
            public T CurrentValue { get; set; }
            public T Get(string name) => CurrentValue;
            public IDisposable OnChange(Action<T, string> listener) => null;
        }

        /// <summary>
        /// Builds a SystemConfiguration with only MelvimexApi set, so each call checks the name
        /// picked for one API address.
        /// </summary>
        private static string ResolveBackend(string api)
        {
            var options = new FixedOptions<SystemConfiguration>(new SystemConfiguration { MelvimexApi = api });
            return new BackendNameResolver(options).Resolve();
        }

        [Fact]
        public void Local_backend_address_resolves_to_LOCAL()
        {
            // The host is spelled in mixed case here, and the result must still be LOCAL.
            Assert.Equal("LOCAL", ResolveBackend("http://LocalHost:18080/api/"));
        }

        [Fact]
        public void Backend_markers_are_tested_in_order_qa_before_org_before_com()
        {
            // This address holds both the qa marker and com, and QA is expected, so qa is tested
            // first. The next address has org in its host and com only as a path segment, and ORG
            // must win.
            Assert.Equal("QA", ResolveBackend("https://api.qa.example.com/"));
            Assert.Equal("ORG", ResolveBackend("https://api.example.org/com"));
        }

        [Fact]
        public void Backend_address_without_marker_resolves_to_empty()
        {
            // An address with no marker gives an empty string, not null and not an exception.
            Assert.Equal(string.Empty, ResolveBackend("https://api.example.net/"));
        }

        /// <summary>
        /// Creates a CopyStream with a long zero as its constructor argument and returns delegates
        /// that call GetInputStream, GetOutputStream and Complete through reflection. GetType with
        /// true throws at once if the type name no longer resolves.
        /// </summary>
        private static Stream NewCopyStream(out Func<Stream> input, out Func<Stream> output, out Action complete)
        {
            var type = typeof(BackendNameResolver).Assembly.GetType("Melvimex.Internal.Utils.CopyStream", true);
            var stream = (Stream)Activator.CreateInstance(type, 0L);
            input = () => (Stream)type.GetMethod("GetInputStream").Invoke(stream, null);
            output = () => (Stream)type.GetMethod("GetOutputStream").Invoke(stream, null);
            complete = () => type.GetMethod("Complete").Invoke(stream, null);
            return stream;
        }

        [Fact]
        public async Task Copy_stream_hands_more_than_its_buffer_from_writer_to_reader_in_order()
        {
            // 3 * 1024 * 1024 + 123 = 3,145,851 bytes. In 100000-byte writes that is 31 full
            // writes and a last one of 45,851 bytes.
            var data = new byte[3 * 1024 * 1024 + 123];
            new Random(7).NextBytes(data);
            NewCopyStream(out var input, out var output, out var complete);
            var reader = input();
            var writer = output();

            // Writer and reader run at the same time on separate tasks. The reader's CopyTo ends
            // only because Complete is called after the last write.
            var write = Task.Run(() =>
            {
                for (var offset = 0; offset < data.Length; offset += 100000)
                {
                    writer.Write(data, offset, Math.Min(100000, data.Length - offset));
                }

                complete();
            });

            var received = new MemoryStream();
            var read = Task.Run(() => reader.CopyTo(received));
            await Task.WhenAll(write, read);

            Assert.True(data.SequenceEqual(received.ToArray()));
            // Both ends must report the full count: the reader's Position as bytes consumed and
            // the writer's Length as bytes written.
            Assert.Equal(data.Length, reader.Position);
            Assert.Equal(data.Length, writer.Length);
        }

        [Fact]
        public void Copy_stream_ends_are_one_way_and_writing_after_dispose_fails()
        {
            NewCopyStream(out var input, out var output, out _);
            var reader = input();
            var writer = output();

            Assert.False(reader.CanWrite);
            // Each end allows only its own direction, and a call in the wrong direction throws
            // NotImplementedException.
            Assert.Throws<NotImplementedException>(() => reader.Write(new byte[1], 0, 1));
            Assert.Throws<NotImplementedException>(() => writer.Read(new byte[1], 0, 1));

            // Disposing only the reading end must make a write on the writing end throw
            // ObjectDisposedException.
            reader.Dispose();
            Assert.Throws<ObjectDisposedException>(() => writer.Write(new byte[1], 0, 1));
        }

        [Fact]
        public void Counting_stream_counts_written_and_read_bytes_and_stores_nothing()
        {
            // Writing bytes 3 to 7 of the array (offset 2, count 5) and then reading 4 gives
            // Length 5 + 4 = 9. The read buffer stays all zeros because no data is kept.
            var type = typeof(BackendNameResolver).Assembly.GetType("Melvimex.Internal.Utils.CountingStream", true);
            var stream = (Stream)Activator.CreateInstance(type);
            var buffer = new byte[10];

            stream.Write(new byte[] { 1, 2, 3, 4, 5, 6, 7 }, 2, 5);
            Assert.Equal(4, stream.Read(buffer, 0, 4));

            Assert.Equal(9, stream.Length);
            Assert.All(buffer, b => Assert.Equal(0, b));
        }

        /// <summary>
        /// Returns at most 7 bytes per Read. Filling a 100-byte part therefore takes 15 reads (14
        /// of 7 and one of 2), and the splitter must keep reading until a part is full.
        /// </summary>
        private sealed class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] data) : base(data) { }
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 7));
        }

        [Fact]
        public async Task Splitter_hands_every_part_once_to_parallel_workers_in_source_order()
        {
            // 250 bytes with a part size of 100 give parts 0, 1 and 2 of 100, 100 and 50 bytes.
            var data = new byte[250];
            new Random(3).NextBytes(data);
            var parts = new System.Collections.Concurrent.ConcurrentDictionary<int, byte[]>();

            using (var splitter = new BufferedStreamSplitter(new TrickleStream(data), 100, 4))
            {
                Assert.True(splitter.CanBeUsed);
                // One worker for each of AvailableParts, each pulling parts with Next until it
                // returns null.
                var workers = Enumerable.Range(0, splitter.AvailableParts).Select(_ => Task.Run(async () =>
                {
                    BufferedStreamSplitter.Part next;
                    while ((next = await splitter.Next()) != null)
                    {
                        using (next)
                        {
                            var first = new MemoryStream();
                            // Data is copied out twice and the copies must match, so a part's data
                            // can be read again from its start.
                            next.Data.CopyTo(first);
                            var retry = new MemoryStream();
                            next.Data.CopyTo(retry);
                            Assert.Equal(first.ToArray(), retry.ToArray());
                            Assert.Equal(next.Size, first.Length);
                            // TryAdd fails on a repeated PartId, so this also asserts that no part
                            // reaches two workers.
                            Assert.True(parts.TryAdd(next.PartId, first.ToArray()));
                        }
                    }
                })).ToArray();
                await Task.WhenAll(workers);
            }

            Assert.Equal(new[] { 0, 1, 2 }, parts.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 100, 100, 50 }, parts.OrderBy(p => p.Key).Select(p => p.Value.Length));
            Assert.Equal(data, parts.OrderBy(p => p.Key).SelectMany(p => p.Value).ToArray());
        }

        [Fact]
        public void Incoming_identifiers_with_same_date_subject_and_entry_are_one_key()
        {
            // The lookups check that equality and hashing use all three values: equal values
            // match, while a null entry and a set entry differ.
            var seen = new System.Collections.Generic.Dictionary<Melvimex.Internal.Models.MelvimexIncomingIdentifier, int>();
            seen[new Melvimex.Internal.Models.MelvimexIncomingIdentifier("2026-12-13", "Secure message", null)] = 1;

            var same = new Melvimex.Internal.Models.MelvimexIncomingIdentifier("2026-12-13", "Secure message", null);
            var otherEntry = new Melvimex.Internal.Models.MelvimexIncomingIdentifier("2026-12-13", "Secure message", "E2");

            Assert.True(seen.ContainsKey(same));
            // The copy constructor must give an identifier that is equal through the interface
            // overload of Equals, and != against null must be true for an instance.
            Assert.True(same.Equals((Melvimex.Internal.Models.Interfaces.IMelvimexIncomingIdentifier)new Melvimex.Internal.Models.MelvimexIncomingIdentifier(same)));
            Assert.False(seen.ContainsKey(otherEntry));
            Assert.True(same != null);
        }
        /// <summary>
        /// Polls every 20 ms for up to 10 seconds by the wall clock and returns quietly on timeout,
        /// leaving any failure to the assertions that follow.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < until)
            {
                System.Threading.Thread.Sleep(20);
            }
        }

        [Fact]
        public void Persistent_data_writes_one_file_per_bucket_and_removes_the_file_of_an_emptied_bucket()
        {
            // Initialize (reload and expiry) reads Common.Resources, whose WPF colours don't load
            // here: this covers the write side.
#pragma warning disable CS0618
            if (Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ITaskScheduler>() == null)
            {
                Melvimex.Common.MelvimexCore.Set<Melvimex.Common.Interfaces.ITaskScheduler>(new Melvimex.Internal.MelvimexTaskScheduler());
            }
            if (Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ILogger>() == null)
            {
                Melvimex.Common.MelvimexCore.Set<Melvimex.Common.Interfaces.ILogger>(new Melvimex.Internal.MelvimexLoggerFacade(Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance));
            }
#pragma warning restore CS0618
            // A GUID-named folder, so separate runs don't share files.
            var folder = Path.Combine(Path.GetTempPath(), "melvimex-persist-" + Guid.NewGuid().ToString("N"));
            var data = new Melvimex.Internal.MelvimexPersistentData(folder);
            // The first argument is the bucket. There are two buckets, and the second gets two
            // keys, so each bucket's file must hold only its own values.
            data.Set("alice", "signature", "Regards");
            data.Set("bob", "signature", "Bye");
            data.Set("bob", "theme", "dark");
            var alice = Path.Combine(folder, "alice.json");
            var bob = Path.Combine(folder, "bob.json");
            // The test polls rather than reading at once, as the files may be written after Set
            // returns. Waiting for the second bucket's last value covers its final write.
            WaitFor(() => File.Exists(alice) && File.Exists(bob) && File.ReadAllText(bob).Contains("dark"));

            Assert.Contains("Regards", File.ReadAllText(alice));
            Assert.DoesNotContain("Regards", File.ReadAllText(bob));
            // GetAll returns one pair per bucket that holds the key, keyed by bucket name.
            Assert.Equal(new[] { "alice", "bob" }, data.GetAll("signature").Select(p => p.Key).OrderBy(k => k));

            // Set returns the previous value. A whitespace-only value removes the entry, so Get
            // gives null, and the emptied bucket's file is deleted while the other bucket's file
            // stays.
            Assert.Equal("Regards", data.Set("alice", "signature", " "));
            Assert.Null(data.Get("alice", "signature"));
            WaitFor(() => !File.Exists(alice));
            Assert.False(File.Exists(alice));
            Assert.True(File.Exists(bob));
            Directory.Delete(folder, true);
        }
        [Fact]
        public void Cancelable_task_cancels_the_running_job_when_a_new_one_starts_but_not_a_job_on_an_external_token()
        {
#pragma warning disable CS0618
            if (Melvimex.Common.MelvimexCore.Get<Melvimex.Common.Interfaces.ITaskScheduler>() == null)
            {
                Melvimex.Common.MelvimexCore.Set<Melvimex.Common.Interfaces.ITaskScheduler>(new Melvimex.Internal.MelvimexTaskScheduler());
            }
#pragma warning restore CS0618
            var job = new CancelableTask();
            var firstCancelled = false;
            var started = new System.Threading.ManualResetEventSlim();
            job.StartNew(token =>
            {
                started.Set();
                // WaitOne returns true if the token is cancelled within 10 seconds and false on
                // timeout, so firstCancelled records whether starting the second job cancelled
                // this one.
                firstCancelled = token.WaitHandle.WaitOne(TimeSpan.FromSeconds(10));
            });
            // Waiting until the first job is running ensures there is a live job for the second
            // start to cancel.
            started.Wait(TimeSpan.FromSeconds(10));

            var second = job.StartNew(token => { });
            // True here means the replaced job has finished, so firstCancelled already holds its
            // final value.
            Assert.True(job.WaitForOldTasks(TimeSpan.FromSeconds(10)));
            Assert.True(firstCancelled);
            Assert.True(second.Wait(TimeSpan.FromSeconds(10)));

            using (var external = new System.Threading.CancellationTokenSource())
            {
                // Starts as true so the assertion below fails if the job never runs.
                var externalCancelled = true;
                // With an external token, Cancel must not signal the job's token, so WaitOne times
                // out after 300 ms and gives false.
                job.StartNew(token => externalCancelled = token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(300)), external.Token);
                job.Cancel();
                Assert.True(job.WaitForOldTasks(TimeSpan.FromSeconds(10)));
                Assert.False(externalCancelled);
            }
        }
    }
}
