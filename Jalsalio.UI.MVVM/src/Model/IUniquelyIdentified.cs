namespace Jalsalio.UI.MVVM.Model
{
    /// <summary>
    /// <para />
    ///     <c>IUniquelyIdentified</c> denotes an interface that defines an entity/class that has a uniquely identifiable 
    ///     property-value pair, a designated "Id" (eg. ID, Sn, name, ...).
    /// </summary>
    public interface IUniquelyIdentified
    {
        /// <summary>
        /// Must name a public property on the implementing class; the resolver looks it up by
        /// reflection.
        /// </summary>
        string IdPropertyName { get; }
    }
}
