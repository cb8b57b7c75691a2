/*
 * Contract for a step with a readable and writable title, description and progress state.
 */
namespace StepbarUserControl.Models
{
    public interface IStepItem
    {
        string Description { get; set; }
        StepStateType State { get; set; }
        string Title { get; set; }
    }
}
