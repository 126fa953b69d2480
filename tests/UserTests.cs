/*
 * Checks how users and user groups are found by id and by name, one at a time and in lists. It
 * also checks that blank names and zero ids are refused, and how passwords are set and reset.
 * Users and groups are saved as plain entities of the User and Usergroup definitions, carrying
 * Username and GroupName values.
 */
using System;
using System.Linq;
using Dortenex.M.Sdk.Fluent.Models;
using Dortenex.M.Sdk.Fluent.Wrappers;
using Xunit;

namespace Dortenex.M.Sdk.Fluent.Tests
{
    public class UserTests
    {
        private readonly Fixture _given = new Fixture();

        private FluentUsers Users => new FluentUsers(_given.Server, _given.Server);

        [Fact]
        public void UsersAndGroupsAreFoundByIdAndByName()
        {
            var alice = _given.Save("User", ("Username", "alice"));
            var bob = _given.Save("User", ("Username", "bob"));
            var editors = _given.Save("Usergroup", ("GroupName", "Editors"));
            var readers = _given.Save("Usergroup", ("GroupName", "Readers"));

            Assert.Equal("alice", Users.GetUser(alice.Id.Value)["Username"]);
            Assert.Equal(bob.Id, Users.GetUser("bob").Id);
            // A list asked for by id is expected to follow the order of the ids given: bob, then
            // alice.
            Assert.Equal(new object[] { "bob", "alice" }, Users.GetUsers(new[] { bob.Id.Value, alice.Id.Value }).Select(u => u["Username"]));
            Assert.Equal(new[] { alice.Id, bob.Id }, Users.GetUsers(new[] { "alice", "bob" }).Select(u => u.Id));
            Assert.Equal(editors.Id, Users.GetUserGroup("Editors").Id);
            Assert.Equal("Readers", Users.GetUserGroup(readers.Id.Value)["GroupName"]);
            // A list asked for by name also follows the order given: Readers before Editors.
            Assert.Equal(new[] { readers.Id, editors.Id }, Users.GetUserGroups(new[] { "Readers", "Editors" }).Select(g => g.Id));
            Assert.Equal(new[] { editors.Id }, Users.GetUserGroups(new[] { editors.Id.Value }).Select(g => g.Id));
        }

        [Fact]
        public void MissingUsersAndGroupsAreNullOrLeftOut()
        {
            var alice = _given.Save("User", ("Username", "alice"));
            _given.Save("Usergroup", ("GroupName", "Editors"));

            Assert.Null(Users.GetUser("nobody"));
            // Alice's id belongs to a User, not a Usergroup, so looking it up as a group is
            // expected to give null.
            Assert.Null(Users.GetUserGroup(alice.Id.Value));
            // A name with no user is left out of the list rather than giving a null entry.
            Assert.Equal(new[] { alice.Id }, Users.GetUsers(new[] { "nobody", "alice" }).Select(u => u.Id));
            Assert.Empty(Users.GetUserGroups(new[] { "Nobody" }));
        }

        [Fact]
        public void BlankNamesAndIdsOfZeroAreRefusedBeforeAnyRequest()
        {
            Assert.Throws<ArgumentException>(() => Users.GetUser(" "));
            Assert.Throws<ArgumentOutOfRangeException>(() => Users.GetUser(0));
            Assert.Throws<ArgumentException>(() => Users.GetUsers(new[] { "alice", "" }));
            Assert.Throws<ArgumentOutOfRangeException>(() => Users.GetUserGroups(new long[] { 0 }));
        }

        [Fact]
        public void PasswordsAreSetAndReset()
        {
            var alice = _given.Save("User", ("Username", "alice"));
            var user = Users.GetUser("alice");

            user.SetPassword("s3cret");
            // The server keeps passwords by user id, which lets the test read this one back.
            // ResetPassword is expected to clear it to null.
            Assert.Equal("s3cret", _given.Server.GetPassword(alice.Id.Value));
            user.ResetPassword();
            Assert.Null(_given.Server.GetPassword(alice.Id.Value));
        }

        [Fact]
        public void PasswordCallsForAnUnsavedUserSendNothing()
        {
            _given.Definitions.New("User").Save();
            // The wrapper is built directly from an entity that was never saved, so it has no id.
            var unsaved = new FluentUser(_given.Factory.Create("User").Object, _given.Server, _given.Server);

            // Neither password call is expected to throw for a user that has no id.
            Assert.Null(Record.Exception(() => unsaved.SetPassword("s3cret")));
            Assert.Null(Record.Exception(() => unsaved.ResetPassword()));
        }
    }
}
