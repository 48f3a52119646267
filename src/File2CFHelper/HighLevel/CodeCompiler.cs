/*
 * Passes the code lines to a private compile step at construction; execute returns null for any
 * method and parameters.
 */
using System.CodeDom;
using System.CodeDom.Compiler;

namespace File2CFHelper.HighLevel
{
	public class CodeCompiler
	{
		/// <param name="lcCode"></param>
		public CodeCompiler(string[] lcCode)
		{
			compile(lcCode);
		}		
		private void compile(string[] lcCode )
		{			
		}		
		public object execute(string methodName, object[] loCodeParms )
		{
			return null;
		}
	}
}
