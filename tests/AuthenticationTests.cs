/*
 * Drives the registration and login forms through their properties, checking both the
 * PropertyChanged names they raise and the outcomes of Register and Login against a user pool that
 * keeps earlier registrations.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EmoTracker.Cloud.Authentication;
using Xunit;

namespace Tests
{
    public class AuthenticationTests
    {
        [Fact]
        public async Task RegistrationFlow_SubmittableFollowsTheFieldsAndRegisterTellsTheOutcome()
        {
            var form = new RegistrationFlow();
            var changed = new List<string>();
            form.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            form.Username = "link-" + Guid.NewGuid();
            form.Email = "link@example.org";
            // A single space is not enough for Submittable, even with the other two fields filled.
            form.Password = " ";
            Assert.False(form.Submittable);
            form.Password = "master-sword";
            Assert.True(form.Submittable);
            // Each setter raises its own name and then Submittable, and the second Password set
            // raises both again because the value changed.
            Assert.Equal(new[] { "Username", "Submittable", "Email", "Submittable", "Password", "Submittable", "Password", "Submittable" }, changed);
            changed.Clear();
            // Setting the same value again raises nothing.
            form.Password = "master-sword";
            Assert.Empty(changed);

            Assert.True(await form.Register());
            // Registering a name that is already taken fails.
            Assert.False(await form.Register());
            form.Username = "navi-" + Guid.NewGuid();
            // Three characters is under the pool's minimum length, so this registration fails too.
            form.Password = "hey";
            Assert.False(await form.Register());
        }

        [Fact]
        public async Task AuthenticationFlow_SubmittableFollowsTheFieldsAndLoginChecksThePassword()
        {
            var username = "zelda-" + Guid.NewGuid();
            Assert.True(await new RegistrationFlow { Username = username, Email = "zelda@example.org", Password = "triforce" }.Register());
            var form = new AuthenticationFlow();
            var changed = new List<string>();
            form.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

            form.Username = username;
            // A username alone is not enough to submit.
            Assert.False(form.Submittable);
            form.Password = "triforce";
            Assert.True(form.Submittable);
            Assert.Equal(new[] { "Username", "Submittable", "Password", "Submittable" }, changed);

            Assert.True(await form.Login());
            form.Password = "triforce?";
            Assert.False(await form.Login());
            form.Username = "ganon-" + Guid.NewGuid();
            form.Password = "triforce";
            Assert.False(await form.Login());
        }
    }
}
