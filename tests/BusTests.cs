using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Autofac;
using RabbitMQ.Client.Exceptions;
using TerminalService.SDK.RabbitMQ;
using TerminalService.SDK.RabbitMQ.Enums;
using TerminalService.SDK.RabbitMQ.Models;
using Xunit;
using static Backend.Tests.Support;

namespace Backend.Tests
{
    public class BusMessage
    {
        public string Text { get; set; }
    }

    public class BusTests
    {
        /// <summary>
        /// A random 16-byte key and IV are made once per test run and sent Base64-encoded, shared
        /// by every Client(true) so the encrypting publisher and the decrypting subscriber agree.
        /// </summary>
        private static readonly string Key = Convert.ToBase64String(Random(16));
        private static readonly string Iv = Convert.ToBase64String(Random(16));

        private static byte[] Random(int count)
        {
            var bytes = new byte[count];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// Sets the broker's default guest account on the root vhost; the port stays at whatever
        /// Configuration defaults to.
        /// </summary>
        private static void Local(Configuration conf)
        {
            conf.Host = "127.0.0.1";
            conf.UserName = "guest";
            conf.Password = "guest";
            conf.VHost = "/";
        }

        /// <summary>
        /// The fabric of its own container, whose registered bus is the local broker.
        /// </summary>
        private static RabbitMqFabric Fabric()
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(new LogSink().CreateLogger());
            builder.RegisterModule(new RabbitMQClientModule(Local));
            return builder.Build().Resolve<RabbitMqFabric>();
        }

        /// <summary>
        /// A client from its own container, as a caller gets one from RabbitMqFabric.
        /// </summary>
        private static IPubSub Client(bool crypto) => Fabric().GetClient(conf =>
        {
            Local(conf);
            conf.UseCryptoMessage = crypto;
            // The property is null when crypto is off, so only crypto clients carry the shared key
            // and IV.
            conf.CryptoProperty = crypto ? new CryptoProperty(CryptoType.Aes, Key, Iv) : null;
        });

        [Fact]
        public async Task PlainMessage_RoundTrips_WithSnowflakeIds()
        {
            var client = Client(false);
            var queue = Guid.NewGuid().ToString();
            var received = new ConcurrentQueue<IMessage<BusMessage>>();
            // With AutoDelete the broker drops the queue after its last consumer leaves, so the
            // random per-test queue names don't pile up.
            client.Subscribe<BusMessage>(sub => { sub.Queue = queue; sub.AutoDelete = true; }, received.Enqueue);

            await client.PublishAsync<BusMessage>(pub => pub.RouteKey = queue, new BusMessage { Text = "first" });
            client.Publish(pub => pub.RouteKey = queue, new BusMessage { Text = "second" });

            Eventually(() => received.Count == 2);
            Assert.Equal(new[] { "first", "second" }, received.Select(m => m.Body.Text));
            // MessageId holds the Snowflake id as a decimal long, and the second publish must get
            // a larger id than the first.
            var ids = received.Select(m => long.Parse(m.Properties.MessageId)).ToArray();
            Assert.True(ids[1] > ids[0]);
        }

        [Fact]
        public void PerCallConfiguration_IsTheOneConnectedTo()
        {
            var fabric = Fabric();
            // This first client gives the fabric a working local connection. The next call, with
            // port 1, must still connect to its own configuration and fail rather than reuse that
            // connection.
            fabric.GetClient();

            Assert.Throws<BrokerUnreachableException>(() => fabric.GetClient(conf => { Local(conf); conf.Port = 1; }));
        }

        [Fact]
        public void EncryptedMessage_RoundTrips_AndIsNotPlainOnTheWire()
        {
            var crypto = Client(true);
            var plain = Client(false);
            var exchange = new ExchangeDeclareConfig("crypto-tests");
            var route = Guid.NewGuid().ToString();
            var decrypted = new ConcurrentQueue<BusMessage>();
            var raw = new ConcurrentQueue<string>();
            crypto.Subscribe<BusMessage>(sub => { sub.Queue = route; sub.AutoDelete = true; sub.Exchange = exchange; },
                message => decrypted.Enqueue(message.Body));
            // A second queue with its own name is bound by the same route key on the same
            // exchange, so it receives a copy of the message read without decryption.
            plain.Subscribe<string>(sub => { sub.Queue = route + "-raw"; sub.AutoDelete = true; sub.Exchange = exchange; sub.RouteKey = route; },
                message => raw.Enqueue(message.Body));

            crypto.Publish(pub => { pub.Exchange = exchange; pub.RouteKey = route; }, new BusMessage { Text = "secret" });

            Eventually(() => decrypted.Count == 1 && raw.Count == 1);
            Assert.Equal("secret", decrypted.Single().Text);
            // This only proves the plain text isn't visible on the wire; the cipher text itself
            // isn't checked.
            Assert.DoesNotContain("secret", raw.Single());
        }

        [Fact]
        public void CryptoWithoutItsProperty_IsRefused()
        {
            // Building the module alone must fail when UseCryptoMessage is set but CryptoProperty
            // stays null.
            Assert.Throws<NullReferenceException>(() => new RabbitMQClientModule(conf => conf.UseCryptoMessage = true));
        }

        [Fact]
        public void SnowflakeId_KeepsTheWorkerInItsBits_AndRefusesOneOutOfRange()
        {
            // A worker id of 5 must come back from the bits above bit 53 of a generated id, while
            // 1024 and -1 must be rejected with ArgumentException.
            Assert.Equal(5, new SnowflakeId(5).NextId() >> 53);
            Assert.Throws<ArgumentException>(() => new SnowflakeId(1024));
            Assert.Throws<ArgumentException>(() => new SnowflakeId(-1));
        }
    }
}
