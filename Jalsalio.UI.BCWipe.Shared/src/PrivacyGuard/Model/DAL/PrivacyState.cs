using System;
using System.Collections.Generic;
using System.Linq;
using Jalsalio.UI.BCWipe.Shared.BCWipe.Model.DAL;
using Newtonsoft.Json;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL {

  /// <summary>
  /// Represents PrivacyState.json
  /// </summary>
  public class PrivacyState :
    BCWipeFamilyJsonDalObject<PrivacyState>,
    IEquatable<PrivacyState> {

    /// <summary>
    /// List of categories
    /// </summary>
    [JsonProperty(PropertyName = "categories")]
    public IList<Category> Categories { get; set; }

    /// <summary>
    /// Digital signature.
    /// </summary>
    [JsonProperty(PropertyName = "JalsalioSignature")]
    public Signature JalsalioSignature { get; set; }

    /// <summary>
    /// Default value for reset.
    /// JSON file name:
    ///		privacyState.json
    /// Declaration in code:
    ///		PrivacyState privacyStateDefault = PrivacyState.Default;
    /// </summary>
    public readonly static PrivacyState Default = new PrivacyState();

    /// <summary>
    /// Default constructor.
    /// </summary>
    public PrivacyState() {
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="otherPrivacyState"></param>
    public PrivacyState(PrivacyState otherPrivacyState) {
      // Every category is rebuilt through its own copy constructor, so edits to the copy leave the
      // source categories untouched. A null Categories on the source throws here.
      Categories = new List<Category>();
      foreach (var c in otherPrivacyState.Categories) {
        Categories.Add(new Category(c));
      }
    }

    /// <summary>
    /// Sets PropertyNames to their file names for PrivacyState.json
    /// </summary>
    [JsonIgnore]
    public override string JsonEntityName => "privacyState";

    /// <inheritdoc/>
    public override void UpdateMetaPublicPropertiesFrom(PrivacyState anotherObj) {
    }

    /// <inheritdoc/>
    public override void UpdateReferencePublicPropertiesFrom(PrivacyState anotherObj) {
      // Starts from an empty list so that the merge below always has a target, even for a state
      // read from JSON without "categories".
      if (Categories == null) {
        Categories = new List<Category>();
      }

      // A null incoming list keeps the current categories as they are. Categories are matched by
      // Id, so two entries with the same Id count as one category.
      if (anotherObj.Categories != null) {
        Categories =
          BCWipeFamilyJsonDalObject<Category>.UpdatedConcat(
            Categories,
            anotherObj.Categories,
            (Category obj1, Category obj2) => obj1.Id == obj2.Id
        );
      }
    }

    /// <inheritdoc/>
    public override void UpdateValuePublicPropertiesFrom(PrivacyState anotherObj) {
    }

    /// <inheritdoc/>
    public override void BuildParentStructure() {
      // The base structure is built first, then each category is given this state as its parent
      // before it builds its own children, so every level can reach upward.
      base.BuildParentStructure();
      if (Categories != null) {
        foreach (var c in Categories) {
          c.SetParent(this);
          c.BuildParentStructure();
        }
      }
    }

    /// <summary>
    /// Returns Matched instance or null
    /// </summary>
    /// <param name="hierarchyIds">List of ids in order: categoryId, groupId, elementId</param>
    /// <returns>Matched instance or null</returns>
    public GroupElement GetGroupElement(IList<string> hierarchyIds) {
      // Only the first three ids are used: category, group and element, in that order. Any extra
      // ids are ignored.
      if (hierarchyIds.Count < 3) {
        throw new ArgumentException("hierarchyIds");
      }

      // A miss at any level returns null and does not throw. Categories, Groups and Elements must
      // not be null here.
      var category = Categories.FirstOrDefault(cat => cat.Id == hierarchyIds[0]);
      if (category == null) {
        return null;
      }

      var group = category.Groups.FirstOrDefault(gr => gr.Id == hierarchyIds[1]);
      if (group == null) {
        return null;
      }

      return group.Elements.FirstOrDefault(el => el.Id == hierarchyIds[2]);
    }

    /// <summary>
    /// Returns Matched instance or null
    /// </summary>
    /// <param name="categoryId">Category id</param>
    /// <param name="groupId">Group id</param>
    /// <param name="elementId">GroupElement id</param>
    /// <returns>Matched instance or null</returns>
    public GroupElement GetGroupElement(string categoryId, string groupId, string elementId) =>
      GetGroupElement(new List<string> { categoryId, groupId, elementId });

    /// <summary>
    /// Test that values of corresponging sub elements are equal
    /// </summary>
    /// <param name="other">Instance to compare</param>
    /// <param name="elementCondition">
    /// Optional condition to limit the range of elements which values will be compared
    /// </param>
    public bool IncludesWithSameValues(PrivacyState other, Func<GroupElement, bool> elementCondition) {
      // This is a one-way check: categories present only in other are not looked at. An empty
      // Categories list returns true.
      foreach (var category in Categories) {
        var otherCategory = other.Categories.FirstOrDefault(cat => cat.Id == category.Id);

        // With no condition, each category compares all of its elements.
        if (elementCondition == null) {
          if (otherCategory != null && category.IncludesWithSameValues(otherCategory)) continue;
          return false;
        }

        // A category missing from other fails the whole check, whatever the condition.
        if (otherCategory == null || !category.IncludesWithSameValues(otherCategory, elementCondition)) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Test that values of corresponging sub elements are equal
    /// </summary>
    /// <param name="other">Instance to compare</param>
    public bool IncludesWithSameValues(PrivacyState other) => IncludesWithSameValues(other, null);

    #region IEquatable impl

    /// <summary>
    /// Test that all sub elements are equal
    /// </summary>
    /// <param name="other">Instance to compare</param>
    public bool Equals(PrivacyState other) => IncludesWithSameValues(other) && other.IncludesWithSameValues(this);

    #endregion

    /// <summary>
    /// Creates Elements Dictionary
    /// </summary>
    public void CreateElementsDictionary() {
      // Each category builds its own lookup. This must run again after categories are added or
      // replaced.
      foreach (var category in Categories)
        category.CreateElementsDictionary();
    }
  }
}
