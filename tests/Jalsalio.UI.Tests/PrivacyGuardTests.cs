/*
 * Tests the Privacy Guard model and view models. Each model is built from the JSON catalogue
 * copied beside the test assembly, then merged with the state read for a freshly generated SID, so
 * no test reads another's saves. The tests cover the two presets, single-element and whole-state
 * saves, the read-back comparison IncludesWithSameValues, and the view-model flags
 * IsAsRecommended, IsOfFullPrivacy and Equals. Every view-model test first calls
 * RegisterPrivacyGuardMainViewModel.
 */
using System;
using System.IO;
using System.Linq;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Xunit;

namespace Jalsalio.UI.Tests
{
    /// <summary>
    /// What Privacy Guard's presets, element switches and read-back check rest on: 003's model
    /// through the PrivacyGuard.dll stand-in (stubs/native), which keeps each SID's state beside it.
    /// </summary>
    public class PrivacyGuardTests
    {
        /// <summary>
        /// A GUID formatted without hyphens makes each SID new, so state read for it carries
        /// nothing saved by another test.
        /// </summary>
        static string NewSid() => "S-1-5-21-" + Guid.NewGuid().ToString("N");

        // As the model stands after Privacy Guard's start: the catalogue getConfig serves, with the
        // SID's state read through getState merged in.
        static PrivacyGuardModel ModelOf(string sid)
        {
            var model = new PrivacyGuardModel("", true, false);
            // The catalogue file is wrapped in a "privacyState" property so PrivacyGuardPacket
            // parses it as a PrivacyState, and the model's existing state object is then updated
            // from that result.
            model.PrivacyState.UpdateReferencePublicPropertiesFrom((PrivacyState)new PrivacyGuardPacket(
                "{\"privacyState\":" + File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "PrivacyGuardConfig.json")) + "}").Object);
            // Merges whatever state is stored for this SID into the catalogue values.
            model.GetPrivacyState(sid);
            return model;
        }

        /// <summary>
        /// Flattens categories, then groups, then elements. First throws InvalidOperationException
        /// if no element has the id, so a mistyped id fails the test.
        /// </summary>
        static GroupElement Element(PrivacyState state, string id) =>
            state.Categories.SelectMany(c => c.Groups).SelectMany(g => g.Elements).First(e => e.Id == id);

        [Fact]
        public void PresetsTakeTheRecommendationsOrTheFullPrivacyValues()
        {
            var recommended = ModelOf(NewSid());
            recommended.ApplyJalsalioRecommended();
            Assert.False(Element(recommended.PrivacyState, "ShowActivity").State);
            // The recommended radio choice for DiagnosticData is "required".
            Assert.Equal("required", Element(recommended.PrivacyState, "DiagnosticData").RadioButton);
            // No recommendation: its full-privacy state stands in.
            Assert.False(Element(recommended.PrivacyState, "SearchSuggestions").State);

            var full = ModelOf(NewSid());
            full.ApplyFullPrivacy();
            // Full privacy leaves DiagnosticData switched on, but limited to the "required"
            // choice.
            Assert.True(Element(full.PrivacyState, "DiagnosticData").State);
            Assert.Equal("required", Element(full.PrivacyState, "DiagnosticData").RadioButton);
            Assert.False(Element(full.PrivacyState, "TailoredExperiences").State);
        }

        [Fact]
        public void RecommendedPresetSkipsAnElementWhoseRecommendationHasNoStateAndNoFullPrivacy()
        {
            // Uses an inline two-element catalogue instead of the file and reads no SID state.
            var model = new PrivacyGuardModel("", true, false);
            model.PrivacyState.UpdateReferencePublicPropertiesFrom((PrivacyState)new PrivacyGuardPacket(
                "{\"privacyState\":{\"categories\":[{\"categoryId\":\"c\",\"groups\":[{\"groupId\":\"g\",\"elements\":[" +
                "{\"elementId\":\"RadioOnly\",\"state\":\"on\",\"recommended\":{\"radioButton\":\"required\"}}," +
                "{\"elementId\":\"ShowActivity\",\"state\":\"on\",\"recommendedState\":\"off\"}]}]}]}}").Object);
            // RadioOnly's recommendation gives only a radio button, with no state and no
            // full-privacy value, so its state stays on. ShowActivity has a recommended state of
            // "off" and takes it.
            model.ApplyJalsalioRecommended();
            Assert.True(Element(model.PrivacyState, "RadioOnly").State);
            Assert.False(Element(model.PrivacyState, "ShowActivity").State);
        }

        [Fact]
        public void OneElementIsSavedAloneAndReadBackBesideTheOthers()
        {
            string sid = NewSid();
            var model = ModelOf(sid);

            // Saving an element present in the state returns true. The next line shows that an
            // unknown id returns false.
            Assert.True(model.SaveGroupElement(new GroupElement { Id = "DiagnosticData", State = true, RadioButton = "required" }, sid));
            Assert.False(model.SaveGroupElement(new GroupElement { Id = "NotInTheState", State = true }, sid));

            // A fresh model for the same SID reads back what was stored. ShowActivity is still on,
            // so saving one element left the others unchanged.
            var readBack = ModelOf(sid).PrivacyState;
            Assert.Equal("required", Element(readBack, "DiagnosticData").RadioButton);
            Assert.True(Element(readBack, "ShowActivity").State);
        }

        [Fact]
        public void ReadBackCheckReportsARefusedSaveAndSkipsElementsWithoutRecommendations()
        {
            string sid = NewSid();
            var model = ModelOf(sid);
            model.ApplyFullPrivacy();
            // The clone keeps the saved snapshot apart from model.PrivacyState, which
            // GetPrivacyState overwrites.
            var saved = model.PrivacyState.Clone();
            Assert.True(model.SavePrivacyState(saved, sid));
            model.GetPrivacyState(sid);
            // Returns true because every element of the saved state is read back with the same
            // values.
            Assert.True(saved.IncludesWithSameValues(model.PrivacyState));

            // The library refuses a state naming an element it lacks, so nothing of it is read back.
            var refused = saved.Clone();
            Element(refused, "ShowActivity").State = true;
            // Adding an element the catalogue lacks makes the save return false, so the
            // ShowActivity change is not found on read-back.
            refused.Categories[0].Groups[0].Elements.Add(new GroupElement { Id = "NotInTheCatalogue", State = true });
            Assert.False(model.SavePrivacyState(refused, sid));
            model.GetPrivacyState(sid);
            Assert.False(refused.IncludesWithSameValues(model.PrivacyState));

            // The recommended preset checks only elements that have recommendations.
            var unrecommended = saved.Clone();
            Element(unrecommended, "SearchSuggestions").State = true;
            Assert.False(unrecommended.IncludesWithSameValues(model.PrivacyState));
            // The predicate limits the comparison to elements with recommendations.
            // SearchSuggestions has none, so its difference is ignored.
            Assert.True(unrecommended.IncludesWithSameValues(model.PrivacyState, element => element.HasRecommendations));
        }

        [Fact]
        public void ASavedStateLeavesTheCatalogueItsRecommendations()
        {
            string sid = NewSid();
            var model = ModelOf(sid);
            var saved = model.PrivacyState.Clone();
            // As the view model writes every element back: "off" where the catalogue recommends nothing.
            Element(saved, "SearchSuggestions").RecommendedState = false;
            Assert.True(model.SavePrivacyState(saved, sid));
            Assert.False(Element(ModelOf(sid).PrivacyState, "SearchSuggestions").HasRecommendations);
        }

        [Fact]
        public void ARadioChoiceLessPrivateThanTheRecommendedOneIsNotAsRecommended()
        {
            // Must run before any PrivacyStateViewModel is built in these tests.
            BCWipeSharedViewModelTests.RegisterPrivacyGuardMainViewModel();
            var element = new PrivacyStateViewModel(ModelOf(NewSid()).PrivacyState).Categories
                .SelectMany(c => c.Groups).SelectMany(g => g.Elements).First(e => e.Id == "DiagnosticData");
            // On, with the optional data chosen; required is recommended and of full privacy.
            Assert.False(element.IsAsRecommended || element.IsOfFullPrivacy);
            // Switching to "required" makes the element both as recommended and of full privacy.
            element.CheckRadioButton("required");
            Assert.True(element.IsAsRecommended && element.IsOfFullPrivacy);
        }

        [Fact]
        public void ElementsWithTheSameStateButOtherRadioChoicesDiffer()
        {
            BCWipeSharedViewModelTests.RegisterPrivacyGuardMainViewModel();
            var required = ModelOf(NewSid()).PrivacyState;
            // Only the radio choice differs between the two states compared below; both have
            // DiagnosticData switched on.
            Element(required, "DiagnosticData").RadioButton = "required";
            GroupElementViewModel Of(PrivacyState state) => new PrivacyStateViewModel(state).Categories
                .SelectMany(c => c.Groups).SelectMany(g => g.Elements).First(e => e.Id == "DiagnosticData");
            // Both on; the optional data is chosen in one, only the required data in the other.
            Assert.False(Of(ModelOf(NewSid()).PrivacyState).Equals(Of(required)));
        }

        // ControlMutuallyExclusive's Checked applies a pick through CheckRadioButton; the window's
        // "recommended" switch reads the main state's IsAsRecommended.
        [Fact]
        public void ARadioPickThatReachesTheRecommendedStateRaisesItOnTheMainState()
        {
            BCWipeSharedViewModelTests.RegisterPrivacyGuardMainViewModel();
            var model = ModelOf(NewSid());
            model.ApplyJalsalioRecommended();
            // Moving DiagnosticData off its recommended choice makes the main state start out not
            // as recommended, as asserted below.
            Element(model.PrivacyState, "DiagnosticData").RadioButton = "optional";
            // As the window (silent mode off) and ProcessDalObject's first load leave it.
            var main = new PrivacyGuardMainViewModel();
            // Turned off here the way the window leaves it. The raisedOn check depends on change
            // notifications reaching its handler.
            main.PrivacyStateViewModel.RaisePropertiesSilentModeOn = false;
            main.PrivacyStateViewModel.UpdateFrom(new PrivacyStateViewModel(model.PrivacyState));
            var element = main.PrivacyStateViewModel.Categories
                .SelectMany(c => c.Groups).SelectMany(g => g.Elements).First(e => e.Id == "DiagnosticData");
            // Links the element to the main view model so a pick on it can update the main state.
            element.MainViewModel = main;
            bool raisedOn = false;
            // raisedOn becomes true only for an IsAsRecommended notification arriving while the
            // value is true. Using |= keeps it true once set.
            main.PrivacyStateViewModel.PropertyChanged += (s, e) =>
                raisedOn |= e.PropertyName == nameof(PrivacyStateViewModel.IsAsRecommended) && main.PrivacyStateViewModel.IsAsRecommended;

            Assert.False(main.PrivacyStateViewModel.IsAsRecommended);
            // Picking the recommended choice brings the whole state to recommended, which must
            // raise the notification.
            element.CheckRadioButton("required");
            Assert.True(raisedOn);
        }
    }
}
