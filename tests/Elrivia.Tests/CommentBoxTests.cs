/*
 * Checks that a comment box lets its border be hidden only while it holds non-blank text.
 */
using System;
using Elrivia.Plc;
using Xunit;

namespace Elrivia.Tests
{
    public class CommentBoxTests
    {
        [Fact]
        public void BorderHidesOnlyWhileThereIsText()
        {
            var box = new CommentBox( "  " );
            bool? shown = null;
            box.BorderVisibilityChanged += ( b, isVisible ) => shown = isVisible;

            Assert.Throws<ApplicationException>( () => box.IsBorderVisible = false );
            Assert.True( box.IsBorderVisible );

            box.Text = "Note";
            box.IsBorderVisible = false;
            // Emptying the text turns the border back on and raises the event with true, the last
            // value stored in shown.
            box.Text = "";

            Assert.True( shown );
        }
    }
}
