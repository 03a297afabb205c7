/*
 * Plays a sequence of Animation sections, one per child of sectionsParent, through a
 * VisualSequenceManager, and loads the next scene when the sequence ends. Update passes the
 * manager a flag that turns true once delayToAllowInputs seconds have passed since Start. Sections
 * have no enter or exit time. Each one lasts its clip length scaled by speed, and entering a
 * section rewinds it.
 */
using System.Collections.Generic;

using UnityEngine;

public class SectionedAnimationController : MonoBehaviour
{
    [SerializeField] private Transform sectionsParent;
    [SerializeField] private SceneId nextSceneId;
    [SerializeField] private float delayToAllowInputs;

    private VisualSequenceManager sequenceManager;
    private float startingTime;

    private void Start()
    {
        AnimationVisualSequence visualSequence = new AnimationVisualSequence(sectionsParent, nextSceneId);
		sequenceManager = new VisualSequenceManager(visualSequence);

        startingTime = Time.time;
    }

    private void Update()
    {
        sequenceManager.Update(Time.time > startingTime + delayToAllowInputs);
    }

    public class AnimationVisualSequence : VisualSequenceManager.VisualSequence
    {
        private List<Animation> sections;
        private SceneId nextSceneId;

        public AnimationVisualSequence(Transform sectionsParent, SceneId nextSceneId)
        {
            CanForcefullyEnd = true;
            CanGoForward = false;
            // The default forward keys are added to the forced-end key list, so they count as
            // forced-end keys as well.
            OverrideForcedEndKeys = GetDefaultForcedEndKeys();
            OverrideForcedEndKeys.AddRange(GetDefaultForwardKeys());
            this.nextSceneId = nextSceneId;

            sections = new List<Animation>();
            // The order of children under sectionsParent sets the order of the sections.
            foreach (Transform section in sectionsParent)
            {
                sections.Add(section.GetComponent<Animation>());
            }
        }

        public override int GetSectionCount() { return sections.Count; }

        public override float GetSectionDuration(int sectionIndex)
        {
            AnimationState animationState = sections[sectionIndex].GetAnimationState();
            // Gives the playing time in seconds, so a 2-second clip at speed 0.5 lasts 4 seconds.
            return animationState.length / animationState.speed;
        }

        public override float GetSectionEnterDuration(int sectionIndex) { return 0f; }

        public override float GetSectionExitDuration(int sectionIndex) { return 0f; }

        public override void SetEnabledSection(int sectionIndex, bool enable)
        {
            sections[sectionIndex].gameObject.SetActive(enable);
        }

        public override void EnterSection(int sectionIndex, float duration, bool isForward, bool doSkip)
        {
            var animationState = sections[sectionIndex].GetAnimationState();
            // Rewinds the section so that a re-entered section plays from its start.
            animationState.normalizedTime = 0f;
        }

        public override void ExitSection(int sectionIndex, float duration, bool isForward, bool doSkip)
        {
        }

        public override void ResetAnimatingSection(int sectionIndex)
        {
        }

        public override void End(bool wasForced)
        {
            // Loads the next scene whether the end was forced or reached normally.
            SceneLoader.LoadScene(nextSceneId);
        }
    }
}
