/*
 * Empty holder of visual settings, exposed by each IView through Visuals.
 */
namespace Jalsalio.UI.MVVM.View
{
    public class ViewVisuals
    {
        #region Public Constructors

        public ViewVisuals()
        {

        }

        #endregion Public Constructors
    }
}
