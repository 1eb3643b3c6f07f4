using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.PropertyView;
using Xunit;

namespace SolriTor.Tests
{
    public class PropertyValueUtilTests
    {
        /// <summary>
        /// An edit in the grid goes through the widget data's setter, which hands the old value to
        /// the undo recorder; text that fails to convert or breaks the property's Range or
        /// RegularExpression is refused with its ErrorMessage and sets nothing.
        /// </summary>
        [Fact]
        public void GridEditRecordsTheOldValueAndRefusedTextSetsNothing()
        {
            var text = new DTextData();
            text.SetBackgroudTrigger(true);
            object recorded = null;
            text.DPropertyChangedEvent += (s, e) => recorded = text.GetPropertyValue(e.PropertyName);
            var color = TypeDescriptor.GetProperties(text)["color"];

            var format = Assert.Throws<ValidationException>(() => PropertyValueUtil.SetValueFromText(text, color, "red"));
            Assert.Equal("Font Color(RGBA) format error.", format.Message);
            Assert.Null(recorded);

            PropertyValueUtil.SetValueFromText(text, color, "#00ff00ff");
            Assert.Equal("#ffffffff", recorded);
            Assert.Equal("#00ff00ff", text.color);

            var tab = new DTabViewItemData();
            var idx = TypeDescriptor.GetProperties(tab)["idx"];
            Assert.ThrowsAny<Exception>(() => PropertyValueUtil.SetValueFromText(tab, idx, "ten"));
            var range = Assert.Throws<ValidationException>(() => PropertyValueUtil.SetValueFromText(tab, idx, "51"));
            Assert.Equal("The property \"Index(X-Axis)\" must be between -50 and 50.", range.Message);
            Assert.Equal(0, tab.idx);
        }
    }
}
