using Jaldevan.Bastion.Com;

namespace OPCUASrvDriver
{
	public partial class OPCDevice
	{
		/// <summary>
		/// Роль оператора Бастиона с этими логином и паролем, или -1
		/// </summary>
		private int VerifyUser(string login, string password) {
			var op = _core.OperatorManager.GetOperatorByLogin(login);

			return (op != null && op.Password == password) ? op.RoleId : -1;
		}
	}
}
