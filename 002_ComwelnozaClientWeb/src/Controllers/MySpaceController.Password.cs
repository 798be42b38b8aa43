/*
 * Accepts a password only when it is non-null, non-empty and at least six characters long.
 */
namespace Com._welnoza.ClientWeb.Controllers
{
    public partial class MySpaceController
    {
        /// <summary>
        /// 密码规则：至少6个字符
        /// </summary>
        private bool CheckPasswordRules(string password)
        {
            // Null fails without throwing, and a six-character password passes.
            return !string.IsNullOrEmpty(password) && password.Length >= 6;
        }
    }
}
