/*
 * An internal view-model class with no members, state or behaviour.
 */
namespace StepbarUserControl.ViewModels
{
    internal class StepbarControlViewModel
    {
    }
}
