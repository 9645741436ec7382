using Xunit;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// The evaluation check, as the program's start runs it. Nothing here registers the product.
    /// </summary>
    public class RegistrationTests
    {
        [Fact]
        public void EvaluationRunsAndRegistrationIsRefused()
        {
            RegisterCheck.Install();
            Assert.True(RegisterCheck.CheckExpiration());
            Assert.InRange(RegisterCheck.DaysLeft, 1, 30);
            Assert.False(RegisterCheck.CheckFullRegistration());
            Assert.False(RegisterCheck.IsCorrectRegistrationCode("0000-0000-0000"));
        }
    }
}
