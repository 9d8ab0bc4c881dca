/*
 * Drives the stop-work flow end to end through a Headless app with no device. A saved user profile
 * supplies the supervisor, hotline and vice-president numbers. The test then walks from the stop
 * screen to the card, places calls, turns the card back to the stop screen, checks the contact
 * text and answers a confirm dialog. Shown and Closed on the recording presenter are the evidence
 * for each navigation step.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalreZa.Contracts.Interactions;
using DalreZa.Contracts.Models;
using DalreZa.Contracts.Services;
using DalreZa.Core.Events;
using DalreZa.Core.ViewModels;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Xamarin.Essentials;
using Xunit;
using CallType = DalreZa.Core.ViewModels.SwaCardViewModel.CallType;

namespace DalreZa.Tests
{
    public class StopWorkTests
    {
        [Fact]
        public async Task Job9_StopCardContactAndConfirmThroughNavigation()
        {
            var app = new Headless();
            // The vice-president number is a single space, and the test expects the GlobalVp call
            // to raise the not-found question for it.
            await app.Resolve<ISettingsService>().SaveCurrentUser(new UserProfile { Id = Guid.NewGuid(), SupervisorPhoneNo = "+1 555 0101", Settings = new Settings { HotLineNo = "+1 555 0199", GlobalVpNo = " " } });
            var navigation = app.Resolve<IMvxNavigationService>();
            var dialled = new StringWriter();
            // Dialled numbers are written as text to this writer, so a call can be checked with a
            // substring assertion.
            PhoneDialer.Output = dialled;
            var shownEvents = 0;
            // The token is disposed at the end of the method, which keeps the counter live for the
            // whole flow.
            using var token = app.Resolve<IMvxMessenger>().Subscribe<SWAShownEvent>(e => shownEvents++);

            await navigation.Navigate<SwaStopViewModel, bool>(true);
            var stop = app.Last<SwaStopViewModel>();
            stop.ContactCommand.Execute();
            // ContactCommand is not awaited, so the card appears later and has to be polled for.
            await Headless.Until(() => app.Shown.OfType<SwaCardViewModel>().Any());
            var card = app.Last<SwaCardViewModel>();
            Assert.Contains(stop, app.Closed);
            Assert.True(card.ShowSWAHint);
            Assert.Equal("+1 555 0101", card.SupervisorNumber);

            card.CallCommand.Execute(CallType.SuperVisor);
            Assert.Contains("[phone] dialling +1 555 0101", dialled.ToString());
            InformationQuestion notFound = null;
            // The handler has to be attached before the GlobalVp call, or notFound stays null.
            card.PhoneNotFoundInteraction.Requested += (s, e) => notFound = e.Value;
            card.CallCommand.Execute(CallType.GlobalVp);
            Assert.Equal("No vice president number is available.", notFound.Question);
            await Headless.Until(() => !card.ShowSWAHint);

            card.ViewFrontCommand.Execute();
            // Shown never drops entries, so the first stop screen still counts and a second one
            // means the front was opened again.
            await Headless.Until(() => app.Shown.OfType<SwaStopViewModel>().Count() == 2);
            Assert.Contains(card, app.Closed);

            await navigation.Navigate<SwaContactViewModel, bool>(false);
            Assert.Equal("Call the OI hotline +1 555 0199", app.Last<SwaContactViewModel>().OiHotLineText);

            // This navigation is not awaited yet, because its result only arrives once
            // ConfirmCommand runs below.
            var answer = navigation.Navigate<ConfirmDialogViewModel, CheckListItem, bool>(new CheckListItem());
            await Headless.Until(() => app.Shown.OfType<ConfirmDialogViewModel>().Any());
            app.Last<ConfirmDialogViewModel>().ConfirmCommand.Execute();
            Assert.True(await answer);
            // Three SWAShownEvent messages are expected over the whole flow.
            Assert.Equal(3, shownEvents);
        }
    }
}
