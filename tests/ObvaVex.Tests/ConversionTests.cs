using System.Linq;
using ObvaVex.Commissioning.Services;
using ObvaVex.Targeting;
using Xunit;

namespace ObvaVex.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void ValueIsConvertedBetweenZones()
        {
            var service = new ConversionService();
            var celsius = UnitOfMeasure.Parse("DEGREES_CELSIUS");
            var bars = UnitOfMeasure.Parse("MILLIBARS");

            Assert.Equal(21.5, service.ConvertValueFrom(new ValueUnion(21.5), DataKind.LREAL, celsius).LREAL);

            service.ConversionZone = service.AvailableZones.Single(z => z.Id == "Imperial");

            Assert.Equal(70.7, service.ConvertValueFrom(new ValueUnion(21.5), DataKind.LREAL, celsius).LREAL, 6);
            Assert.Equal(21.5, service.ConvertValueTo(new ValueUnion(70.7), DataKind.LREAL, celsius).LREAL, 6);
            Assert.Equal(70, service.ConvertValueFrom(new ValueUnion(21L), DataKind.DINT, celsius).LINT);
            Assert.Equal(14.503773773, service.ConvertValueFrom(new ValueUnion(1000.0), DataKind.LREAL, bars).LREAL, 6);
            Assert.Equal("°F", service.GetSymbol(celsius));
        }
    }
}
