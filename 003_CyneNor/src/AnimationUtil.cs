/*
 * Moves an element on a canvas by animating Canvas.Left and Canvas.Top together under one
 * storyboard, optionally removing it from its parent panel or calling a handler when the move
 * ends. It also reveals text in a textblock one character at a time by animating Text through
 * growing prefixes. Each call builds and starts its own storyboard, and no state is kept between
 * calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using CyneNor;

namespace CyneNor
{
    /// <summary> AnimationUtil provides common animation functions for the game, such as moving an element from one location to another. </summary>
    public static class AnimationUtil
    {
        /// <summary> Move an <see cref="UIElement"/> to a specified location. </summary>
        /// <param name="element">The element to move</param>
        /// <param name="to">the top left coordinates at which the element should be placed</param>
        /// <param name="duration">the duration of the animated movement</param>
        /// <param name="removeAtEnd">if <see langword="true"/>, the element will be removed from the parent after the animation is completed</param>
        /// <param name="completeEvent">Event to execute when storyboard ends</param>
        public static void MoveTo(FrameworkElement element, Point to, TimeSpan duration, bool removeAtEnd = false, EventHandler completeEvent = null)
        {
            // When HandLogger.EnableHandLogging is true the move takes zero time, so the element
            // lands on its target as soon as the storyboard begins.
            if (HandLogger.EnableHandLogging == true)
            {
                duration = TimeSpan.FromMilliseconds(0);
            }

            // Because Canvas.Left/Top are set to NaN in WPF by default...
            if (double.IsNaN(Canvas.GetLeft(element))) Canvas.SetLeft(element, 0);
            if (double.IsNaN(Canvas.GetTop(element))) Canvas.SetTop(element, 0);
            // A NaN target coordinate is replaced by 0, so an unset axis moves the element to the
            // canvas edge.
            if (double.IsNaN(to.X)) to.X = 0;
            if (double.IsNaN(to.Y)) to.Y = 0;

            // Create the "master" storyboard as a container for the two animations (Top & Left)
            Storyboard sbMaster = new Storyboard();

            // The shared removal handler finds the element through the storyboard's target, so it
            // needs no captured state.
            if (removeAtEnd)
                sbMaster.Completed += sbMasterMoveAndRemove_Completed;

            // A power-4 ease-out starts fast and settles gently. The power-400 ease-in chosen
            // below is only ever paired with the zero duration.
            int powerLevel = 4; // For 'EaseIn' only
            EasingMode easingMode = EasingMode.EaseOut;

            // If hand logging is active - super fast animation ftw!
            if (HandLogger.EnableHandLogging == true)
            {
                powerLevel = 400;
                easingMode = EasingMode.EaseIn;
            }

            // Create the left animation
            Storyboard sbLeft = new Storyboard();
            sbMaster.Children.Add(sbLeft);
            Storyboard.SetTargetProperty(sbLeft, new PropertyPath("(Canvas.Left)"));

            // HoldEnd keeps the animated value after completion, so later Canvas.SetLeft calls on
            // this element have no visible effect while the animation holds.
            DoubleAnimation aniLeft = new DoubleAnimation(to.X, new Duration(duration), FillBehavior.HoldEnd);
            aniLeft.EasingFunction = new PowerEase{Power = powerLevel, EasingMode = easingMode};

            sbLeft.Children.Add(aniLeft);

            // Create the top animation
            Storyboard sbTop = new Storyboard();
            sbMaster.Children.Add(sbTop);
            Storyboard.SetTargetProperty(sbTop, new PropertyPath("(Canvas.Top)"));

            DoubleAnimation aniTop = new DoubleAnimation(to.Y, new Duration(duration), FillBehavior.HoldEnd);
            aniTop.EasingFunction = new PowerEase{Power = powerLevel, EasingMode = easingMode};
            sbTop.Children.Add(aniTop);

            // Bind the element to the MASTER storyboard. Otherwise this will fail for elements that are already being animated.
            Storyboard.SetTarget(sbMaster, element);

            if(completeEvent != null)
            {
                sbMaster.Completed += completeEvent;
            }
            sbMaster.Begin();
        }

        private static void sbMasterMoveAndRemove_Completed(object sender, EventArgs e)
        {
            // The sender is the master storyboard's clock group, and its timeline carries the
            // target set in MoveTo. The cast requires the element's parent to be a Panel.
            var element = Storyboard.GetTarget(((System.Windows.Media.Animation.ClockGroup)(sender)).Timeline) as FrameworkElement;
            if (element != null) ((Panel)element.Parent).Children.Remove(element);
        }

        /// <summary>
        /// Animates a textblock with a typewriter effect.
        /// *NOTE - the 'Text' property of the textblock MUST be empty to perform this animation*
        /// </summary>
        /// <param name="textToAnimate">The string of text to animate</param>
        /// <param name="txt">The textblock to animate</param>
        /// <param name="timeSpan">How long the animation should take</param>
        public static void TypewriteTextblock(string textToAnimate, TextBlock txt, TimeSpan timeSpan)
        {
            var sbAniTxt = new Storyboard();
            sbAniTxt.FillBehavior = FillBehavior.HoldEnd;

            var stringAnimation = new StringAnimationUsingKeyFrames();
            stringAnimation.Duration = new Duration(timeSpan);

            string curTxt = String.Empty;
            // Each frame holds a longer prefix, so "Hi" becomes frame "H" then frame "Hi". An
            // empty string adds no frames.
            foreach (char c in textToAnimate)
            {
                var discreteKeyFrame = new DiscreteStringKeyFrame();
                // Paced key times let WPF spread the frames across the whole duration rather than
                // fixing a time for each frame.
                discreteKeyFrame.KeyTime = KeyTime.Paced;

                curTxt += c.ToString();
                discreteKeyFrame.Value = curTxt;

                stringAnimation.KeyFrames.Add(discreteKeyFrame);
            }

            // The animation targets the textblock by its Name, which is resolved from txt when
            // Begin(txt) runs, so the textblock needs a name in scope.
            Storyboard.SetTargetName(stringAnimation, txt.Name);
            Storyboard.SetTargetProperty(stringAnimation, new PropertyPath(TextBlock.TextProperty));

            sbAniTxt.Children.Add(stringAnimation);

            sbAniTxt.Begin(txt);
        }
    }
}
