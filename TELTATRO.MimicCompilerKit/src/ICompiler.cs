/*
 * Contract for compilers: output and report folders, plus throwing and non-throwing compile.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.MimicCompilerKit
{
	public interface ICompiler : IController
	{
		IUrl OutputTypeFolder { get; }
		IUrl ReportsFolder { get; }
		void Compile();
		bool TryCompile();
	}
}
