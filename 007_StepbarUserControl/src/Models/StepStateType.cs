/*
 * Three progress states a step can hold: pending, active or completed.
 */
namespace StepbarUserControl.Models
{
    public enum StepStateType
    {
        Pending,
        Active,
        Completed
    }
}
