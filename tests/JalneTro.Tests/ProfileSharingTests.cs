using System;
using System.Collections.Generic;
using CubicOrange.Windows.Forms.ActiveDirectory;
using JalneTro.Core.Interfaces;
using JalneTro.Organization.Controller;
using JalneTro.Organization.ViewModels;
using Xunit;

namespace JalneTro.Tests
{
    /// <summary>
    /// The rows of the profile sharing dialog beneath its view, as ProfileController and UserProfileAdministrationController
    /// fill it and read it back: accounts picked on premises, the removal of a row.
    /// </summary>
    public class ProfileSharingTests
    {
        static ProfileSharingTests() => WpfPlaceholders.Register();

        private class Messages : IMessageService
        {
            public readonly List<string> Warnings = new List<string>();

            public bool Question(string caption, string text) => false;

            public void Error(string caption, string text) => throw new InvalidOperationException(text);

            public void Information(string caption, string text) => throw new InvalidOperationException(text);

            public bool? Warning(string caption, string text)
            {
                Warnings.Add(text);
                return true;
            }
        }

        [Fact]
        public void AnAccountTheDirectoryCannotReadIsRefusedAndOnlyChangeableRowsAreRemoved()
        {
            var messages = new Messages();
            var viewModel = new ProfilePermissionDialogViewModel(messages, null, null);
            var owner = new ProfileItem { Changable = false, SID = "S-1-5-21-1", Text = "Owner" };
            var share = new ProfileItem { Changable = true, AccountId = Guid.NewGuid(), SID = "S-1-5-21-2", Text = "Anna (anna@example.com)" };
            viewModel.ProfileItems.Add(owner);
            viewModel.ProfileItems.Add(share);

            // no directory answers on this port, so the picked account's SID cannot be read
            DirectoryObjectPickerDialog.Selection = new[] { new DirectoryObject("Beat", "LDAP://127.0.0.1:1/CN=Beat,DC=example,DC=com", "user", "beat@example.com") };
            try
            {
                viewModel.AddAccountCommand.Execute();
            }
            finally
            {
                DirectoryObjectPickerDialog.Selection = null;
            }

            Assert.Single(messages.Warnings);
            Assert.Equal(new[] { owner, share }, viewModel.ProfileItems);

            viewModel.SelectedProfileItem = owner;
            Assert.False(viewModel.RemoveAccountCommand.CanExecute());
            viewModel.SelectedProfileItem = share;
            viewModel.RemoveAccountCommand.Execute();
            Assert.Equal(new[] { owner }, viewModel.ProfileItems);
            Assert.Same(owner, viewModel.SelectedProfileItem);
        }
    }
}
