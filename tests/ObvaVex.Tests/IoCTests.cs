using ObvaVex.Services;
using Xunit;

namespace ObvaVex.Tests
{
    [Collection("IoC")]
    public class IoCTests
    {
        public interface IClock { }

        public class Clock : IClock { }

        public class Alarm
        {
            public Alarm(IClock clock, ILoggerService logger)
            {
                Clock = clock;
                Logger = logger;
            }

            public IClock Clock { get; }

            public ILoggerService Logger { get; }
        }

        [Fact]
        public void SingletonIsSharedAndUnregisteredClassGetsItsDependencies()
        {
            IoC.Reset();
            IoC.Instance.Register<IClock, Clock>(true);

            var first = IoC.Instance.Resolve<Alarm>();
            var second = IoC.Instance.Resolve<Alarm>();

            Assert.NotSame(first, second);
            Assert.Same(first.Clock, second.Clock);
            Assert.IsType<DefaultLoggerService>(first.Logger);
            Assert.Same(IoC.Instance.Resolve<IClock>(), first.Clock);
        }

        [Fact]
        public void TransientRegistrationGivesNewInstancesAndTypesResolveByName()
        {
            IoC.Reset();
            IoC.Instance.Register<IClock, Clock>();

            Assert.NotSame(IoC.Instance.Resolve<IClock>(), IoC.Instance.Resolve<IClock>());
            Assert.Equal(typeof(DefaultLoggerService), IoC.Instance.ResolveType("ObvaVex.Services.DefaultLoggerService"));
            Assert.Null(IoC.Instance.ResolveType("ObvaVex.Nothing"));
            IoC.Instance.AddCustomAssembly(typeof(IoCTests).Assembly);
            Assert.Contains(typeof(Clock), IoC.Instance.ResolveTypes(typeof(IClock)));
        }
    }
}
