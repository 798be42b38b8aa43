/*
 * Report categories, each holding its display text in a Description attribute.
 */
using System.ComponentModel;
using System.Web;

namespace Com._welnoza.ClientWeb.Models.enums
{
    public enum ReportCategory
    {
        [Description("面业加工")]
        歪HG1D0ucdkh,
        [Description("铝业加工")]
        矣ckM1nQNk95,
        [Description("辅材")]
        葝pxI1HJRmch
    }
}
