using System;
using Elrivia.Plc;
using Xunit;

namespace Elrivia.Tests
{
    public class CommentBoxTests
    {
        [Fact]
        public void BorderHidesOnlyWithText()
        {
            var box = new CommentBox( "  " );

            Assert.Throws<ApplicationException>( () => box.IsBorderVisible = false );
            Assert.True( box.IsBorderVisible );

            box.Text = "Note";
            box.IsBorderVisible = false;
            Assert.False( box.IsBorderVisible );
        }

        [Fact]
        public void BlankTextShowsTheBorderAgain()
        {
            var box = new CommentBox( "Note" ) { IsBorderVisible = false };
            bool? shown = null;
            box.BorderVisibilityChanged += ( b, isVisible ) => shown = isVisible;

            box.Text = "";

            Assert.True( shown );
        }
    }
}
