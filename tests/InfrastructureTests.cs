using System;
using System.IO;
using EllaLinSoftware.TValue6Engine;
using TValueApp.Infrastructure;
using Xunit;

namespace TValue.Tests
{
    /// <summary>The engine service each window's bootstrapper makes first.</summary>
    [Collection("Workspace")]
    public class InfrastructureTests : WorkspaceTest
    {
        [Fact]
        public void EngineService_WithoutALicence_PassesOnTheEnginesRefusal()
        {
            // Bootstrapper.ConfigureContainer shows the register dialog for an exception whose
            // message carries " 220]" (the engine's "[E 220]"); the service must neither swallow
            // nor wrap the refusal.
            Exception refusal = Assert.ThrowsAny<Exception>(() => new SingletonTValueEngineService());

            Assert.Contains("[E 220]", refusal.Message);
        }
    }
}
