namespace FentaLia.Tests;

public class BuildTests
{
    [Fact]
    public void AppAssemblyLoads() => Assert.Equal("FentaLia", typeof(WpfAppTest.Contant.Contants).Assembly.GetName().Name);
}
