/*
 * Runs the mirmodC command-line program as a child dotnet process, either on the sample files or
 * on a generated "input" file, and checks what it prints, its exit code and the result files it
 * leaves behind. Run makes a working directory, starts the program, captures both output streams
 * and returns a Result whose Lines reads output files from that directory. The tests cover the
 * usage text, a full run checked against exact report contents, the filtering options, a run that
 * finds nothing and a final read with no trailing newline. They also cover input errors, each of
 * which must print a message, leave stderr empty and exit with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace mirmodC.Tests
{
	// mirmodC keeps its results in static fields and ends its error paths with Environment.Exit,
	// so each run is its own process in a fresh working directory.
	public class ProgramTests
	{
		/// <summary>
		/// The samples folder must sit next to the test assembly, and {0} in Run's argument string
		/// is replaced by this path.
		/// </summary>
		static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "samples");

		/// <summary>
		/// Holds the outcome of one program run, so a test can check several outputs of that same
		/// run.
		/// </summary>
		class Result
		{
			public string Dir, Out, Err;
			public int Code;
			/// <summary>
			/// Reads a file relative to Dir; File.ReadAllLines throws if the program did not write
			/// the file.
			/// </summary>
			public string[] Lines(string file) { return File.ReadAllLines(Path.Combine(Dir, file)); }
		}

		// args: space-separated, {0} stands for the samples folder; text, when given, is written to "input" in the working directory.
		static Result Run(string args, string text = null)
		{
			var r = new Result { Dir = Directory.CreateTempSubdirectory("mirmodC").FullName };
			if (text != null)
				File.WriteAllText(Path.Combine(r.Dir, "input"), text);
			// Both streams are redirected so tests can check the printed text and also that
			// nothing reached stderr.
			var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = r.Dir, RedirectStandardOutput = true, RedirectStandardError = true };
			psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "mirmodC.dll"));
			// The split happens before formatting, so a samples path containing spaces still stays
			// one argument; for example "{0}/sRNA.fa" becomes Samples + "/sRNA.fa".
			foreach (string a in args.Split(' ', StringSplitOptions.RemoveEmptyEntries))
				psi.ArgumentList.Add(string.Format(a, Samples));
			using (var p = Process.Start(psi))
			{
				// Stderr is read asynchronously while stdout is read to its end, so the child
				// cannot block on a full stderr pipe while this thread waits on stdout.
				var err = p.StandardError.ReadToEndAsync();
				r.Out = p.StandardOutput.ReadToEnd();
				r.Err = err.Result;
				// ExitCode can only be read once the process has exited.
				p.WaitForExit();
				r.Code = p.ExitCode;
			}
			return r;
		}

		/// <summary>
		/// The trailing space lets options be appended directly, and the empty entries from the
		/// split are removed.
		/// </summary>
		const string Inputs = "-f {0}/sRNA.fa -m {0}/miRNA.fa -a {0}/bowtie.aln ";

		[Theory]
		[InlineData("")]
		[InlineData("-h")]
		public void Usage(string args)
		{
			var r = Run(args);
			// The expected text uses "\n", so the program must write LF line endings.
			Assert.StartsWith("usage: mirmodC.exe <Input parameters> <Modification type> <Options>\n", r.Out);
			Assert.Contains("-t        [int] Read count threshold (default 10).\n", r.Out);
			Assert.Contains("Example3 : mirmodC.exe -f sRNA.fa -m miRNA.fa -a bowtie.aln -5AT -3AT -t 600 \n", r.Out);
		}

		[Fact]
		public void FullRunFindsEveryModification()
		{
			var r = Run(Inputs + "-5AT -3AT");
			Assert.Equal("", r.Err);
			Assert.Contains("Found 3 miRNAs in alignment file", r.Out);
			// Read r3 is mir-a without its leading T, which gives a 5' trimming of "T" with
			// lengths 22 and 21. The read count comes from the id suffix, as in r3_x100 giving
			// 100.
			Assert.Equal(new[] {
				"mir-a\t100\tr3_x100\t100\t5' trimming\tT\tTGAGGTAGTAGGTTGTATAGTT\t22\tGAGGTAGTAGGTTGTATAGTT\t21",
				"mir-a\t100\tr4_x30\t30\t3' trimming\tTT\tTGAGGTAGTAGGTTGTATAGTT\t22\tTGAGGTAGTAGGTTGTATAG\t20",
				"mir-b\t80\tr5_x20\t20\t5' trimming\tTA\tTAGCTTATCAGACTGATGTTGA\t22\tGCTTATCAGACTGATGTTGA\t20",
				"mir-b\t80\tr6_x15\t15\t5' addition\tG\tTAGCTTATCAGACTGATGTTGA\t22\tGTAGCTTATCAGACTGATGTTGA\t23",
				"mir-a\t100\tr7_x25\t25\t3' addition\tA\tTGAGGTAGTAGGTTGTATAGTT\t22\tTGAGGTAGTAGGTTGTATAGTTA\t23",
			}, r.Lines("Detailed_result.tsv"));
			// The 5' trimming row splits 120 reads: T from r3 is 100/120 = 83.333% and TA from r5
			// is 20/120 = 16.667%.
			Assert.Equal(new[] {
				"3' addition", "A\t", "100%\t", "5' addition", "G\t", "100%\t",
				"3' Trimming", "TT\t", "100%\t", "5' Trimming", "T\tTA\t", "83.333%\t16.667%\t",
			}, r.Lines("FrequencyTable_OTG.xls"));
			Assert.Equal("mir-a\tTGAGGTAGTAGGTTGTATAGTT\t100\tmir-c\tGAGGTAGTAGGTTGTATAGTT\tT\t100", r.Lines("miRNA2miRNA_OTG.xls")[1]);
			var mod = r.Lines("session1.mod");
			// The type totals are 15 (r6), 25 (r7), 120 (r3+r5) and 30 (r4), which sum to 190; for
			// example 15/190 gives 7.89%. mir-a has 100+30+25 = 155 modified reads.
			Assert.Equal("3#2#5#mir-a with 155 modified reads#415#280#190#1#15 (7.89%)#25 (13.16%)#120 (63.16%)#30 (15.79%)#"
				+ "Total number of reads with 5' addition: #Total number of reads with 3' addition: #"
				+ "Total number of reads with 5' trimming: #Total number of reads with 3' trimming: #", mod[0]);
			// mir-b has 20+15 = 35 modified reads, and a line holding only "=" ends the file.
			Assert.Equal(new[] {
				"mir-a#TGAGGTAGTAGGTTGTATAGTT#3#100#155#55#100#0.6922935180190629",
				"mir-b#TAGCTTATCAGACTGATGTTGA#2#80#35#0#35#-0.6922935180190629",
				"=",
			}, mod.TakeLast(3));
		}

		/// <summary>
		/// With -t 25, r7_x25 stays while r5_x20 and r6_x15 drop, so the threshold applies to each
		/// read's count and a count equal to it is kept.
		/// </summary>
		[Theory]
		[InlineData("-5AT -3AT -t 25", "r3_x100 r4_x30 r7_x25")]
		[InlineData("-E -5AT -3AT", "r4_x30 r5_x20 r6_x15 r7_x25")]
		[InlineData("-3A", "r7_x25")]
		[InlineData("-5A -3T", "r4_x30 r6_x15")]
		public void FiltersKeepOnlyTheirReads(string options, string reads)
		{
			var r = Run(Inputs + options);
			// Column 2 holds the read id, so both the set of rows and their order are compared.
			Assert.Equal(reads.Split(' '), r.Lines("Detailed_result.tsv").Select(l => l.Split('\t')[2]));
		}

		// -E drops r3, the only 5' trimming left above -t 50, so nothing is found and nothing may be counted.
		[Fact]
		public void RunWithoutModificationsReportsNone()
		{
			var r = Run(Inputs + "-E -5AT -3AT -t 50");
			Assert.Equal("", r.Err);
			Assert.Contains("No 5' trimming found", r.Out);
			Assert.Empty(r.Lines("Detailed_result.tsv"));
			Assert.Empty(r.Lines("FrequencyTable_OTG.xls"));
			// The input totals 415 and 280 are still reported even when no modified reads are
			// found.
			Assert.StartsWith("3#0#0#None with 0 modified reads#415#280#0#0#0 (0%)#", r.Lines("session1.mod")[0]);
		}

		[Fact]
		public void LastReadWithoutNewlineKeepsItsLastBase()
		{
			// If the last base were lost, the read would end in TATA and the trimming would read
			// GTT instead of TT.
			var r = Run("-f input -m {0}/miRNA.fa -a {0}/bowtie.aln -3T", ">r4_x30\nTGAGGTAGTAGGTTGTATAG");
			Assert.Equal("TT", r.Lines("Detailed_result.tsv").Single().Split('\t')[5]);
		}

		[Theory]
		[InlineData("-f input -m {0}/miRNA.fa -a {0}/bowtie.aln -5A", "ACGT\n", "Error in fasta file input : It does not look like fasta file")]
		[InlineData("-f {0}/sRNA.fa -m input -a {0}/bowtie.aln -5A", "ACGT\n", "Error in fasta file input : It do not looks like fasta file !!!")]
		[InlineData("-f input -m {0}/miRNA.fa -a {0}/bowtie.aln -5A", ">r1\nACGT\n", "Reads ID in fasta file does not have correct syntax")]
		[InlineData("-f input -m {0}/miRNA.fa -a {0}/bowtie.aln -5AT -3AT", ">r4_x30\nTGAGGTAGTAGGTTGTATAG\n>r2\nACGT\n", "Error: Header of read with IDr2is not in correct format")]
		[InlineData("-f {0}/sRNA.fa -m {0}/miRNA.fa -a input -5A", "r1_x100\t+\tchr1\n", "Error in alignment file format. Please refer sample files")]
		[InlineData("-f {0}/sRNA.fa -m {0}/miRNA.fa -a input -5A", "r1\t+\tchr1\t24\tTGAGGTAGTAGGTTGTATAGTT\tIIII\t0\t\n", "header of sRNA reads were not procssed correctly")]
		[InlineData("-f {0}/sRNA.fa -m {0}/miRNA.fa -a input -5A", "r1_x100\t+\tchr1\t24\tTGAGGTAGTAGGTTGTATAGTT\tIIII\t0\t\ngarbage\n", "Error in Line: 2 ====> garbage")]
		[InlineData("-f {0}/sRNA.fa -m {0}/miRNA.fa -a input -5A", "r1_x100\t+\tchr1\t24\tTGAGGTAGTAGGTTGTATAGTT\tIIII\t0\t\nr2\t-\tchr1\t70\tTCAACATCAGTCTGATAAGCTA\tIIII\t0\t\n", "read count missing in ID r2")]
		[InlineData("-f {0}/sRNA.fa -m input -a {0}/bowtie.aln -5A", ">x\nAAAAAAAA\n", "No miRNA is mapped to genome")]
		[InlineData("-m {0}/miRNA.fa -a {0}/bowtie.aln -5A", null, "sRNA fasta file not found!!! please provide this file with -f option")]
		[InlineData("-f {0}/sRNA.fa -a {0}/bowtie.aln -5A", null, "miRNA fasta file not found!!! please provide this file with -m option")]
		[InlineData("-f {0}/sRNA.fa -m {0}/miRNA.fa -5A", null, "Bowtie generated alignment file not found!!! please provide this file with -a option")]
		[InlineData(Inputs, null, "You forgot to specify the modification type to be searched")]
		[InlineData(Inputs + "-5T -5A", null, "Specify 'either -5A' or '-5T' or '-5AT' !!!")]
		[InlineData(Inputs + "-3AT -3A", null, "Specify 'either -3A' or '-3T' or '-3AT' !!!")]
		[InlineData("-f nothere.fa -m {0}/miRNA.fa -a {0}/bowtie.aln -5A", null, "sRNA fasta file nothere.fa not found !!!")]
		[InlineData("-f {0}/sRNA.fa -m nothere.fa -a {0}/bowtie.aln -5A", null, "miRNA fasta file nothere.fa not found !!!")]
		[InlineData("-f {0}/sRNA.fa -m {0}/miRNA.fa -a nothere.aln -5A", null, "Alignment file nothere.aln not found !!!")]
		public void InputErrorsAreReportedWithoutACrash(string args, string text, string message)
		{
			// Each message is matched exactly as the program prints it, as a substring of stdout.
			var r = Run(args, text);
			Assert.Contains(message, r.Out);
			Assert.Equal("", r.Err);
			Assert.Equal(0, r.Code);
		}
	}
}
