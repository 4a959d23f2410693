using System.Windows;
using System.Windows.Input;

namespace TelriTra.WorshipManager
{
    /// <summary>
    /// Provides the data, visual and feedback for a drag and drop operation
    /// </summary>
    public interface IDataDropObjectProvider
    {
        /// <summary>
        /// Gets the actions supported by this provider
        /// </summary>
        DragDropProviderActions SupportedActions { get; }

        /// <summary>
        /// Gets the data being dragged
        /// </summary>
        object GetData();

        /// <summary>
        /// Appends further data formats to the data object
        /// </summary>
        void AppendData(ref IDataObject data, MouseEventArgs e);

        /// <summary>
        /// Gets the visual shown while dragging
        /// </summary>
        UIElement GetVisual(MouseEventArgs e);

        /// <summary>
        /// Gives feedback during the drag
        /// </summary>
        void GiveFeedback(GiveFeedbackEventArgs args);

        /// <summary>
        /// Decides whether the drag continues
        /// </summary>
        void ContinueDrag(QueryContinueDragEventArgs args);

        /// <summary>
        /// Removes the dragged element from its parent
        /// </summary>
        bool UnParent();
    }
}
