/*
 * Tracks which tutorial steps are done as bits of one 64-bit mask, where a step's enum value is
 * its bit position. Completing a step sets its bit and raises CompletedStep.
 */
using System;

namespace Tutorial
{
    [Serializable]
    public class TutorialProgressData
    {
        public event Action CompletedStep;

        public long ProgressMask;

        public void CompleteStep(TutorialStep stepIndexID)
        {
            ProgressMask |= (long)Math.Pow(2, (double)stepIndexID);
            if (CompletedStep != null)
            {
                CompletedStep();
            }
        }

        public void SetStepIndexIncomplete(TutorialStep stepIndexID)
        {
            if (IsStepComplete(stepIndexID))
            {
                // The IsStepComplete guard matters because subtracting a bit that isn't set would
                // borrow from the higher bits and change other steps.
                ProgressMask -= (long)Math.Pow(2, (double)stepIndexID);
            }
        }

        public bool IsStepComplete(TutorialStep stepIndexID)
        {
            // Step 3 maps to 2^3 = 8. With a mask of 10 (binary 1010), 10 & 8 = 8, so step 3
            // counts as complete.
            return (ProgressMask & (long)Math.Pow(2, (double)stepIndexID)) >= 1;
        }
    }
}
