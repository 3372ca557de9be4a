/*
 * Finds small-RNA reads that differ from a known mature miRNA by bases added to or trimmed from
 * the 5' or 3' end, and writes tab-separated reports and a '#'/'='-delimited session file to the
 * working directory. Main checks the arguments and files. Initialize then loads the alignment,
 * findMaturemiRNA matches mature miRNAs to aligned reads, and RunNGS scans the read fasta for
 * modified reads. Main then calls miRNATomiRNA, frequency_table, createhashes and sessionfile in
 * that order, and sessionfile depends on the summaries createhashes builds. The steps share state
 * only through static fields.
 */
using System;
using System.Text;
using System.IO; 
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace mirmodC
{
	class Program
	{
		public static Hashtable modified_hash = new Hashtable();
		/// <summary>
		/// One tab-separated row per hit of a modified read against a miRNA, found by RunNGS. It
		/// has ten fields: miRNA ID, mature read count, read ID, read count, modification type
		/// text, added or removed bases, mature sequence and its length, read sequence and its
		/// length. createhashes and sessionfile split rows by field index, so the field order must
		/// not change.
		/// </summary>
		public static ArrayList final_array_output = new ArrayList();
		/// <summary>
		/// Read IDs seen in the alignment file, with every value "1". RunNGS uses membership here
		/// to decide whether a read gets the trimming search (aligned) or the addition search (not
		/// aligned).
		/// </summary>
		public static Dictionary<string,string>ali_ID=new Dictionary<string,string>();
		/// <summary>
		/// Lower-cased aligned sequence mapped to its read ID. When several alignment lines share a
		/// sequence, the last one read wins.
		/// </summary>
		public static Dictionary<string,string>ali_seq_to_id=new Dictionary<string,string>();
		/// <summary>
		/// Aligned read ID mapped to "sequence, tab, miRNA ID, tab, read count" for each mature
		/// miRNA whose sequence, or its reverse complement, appears in the alignment. A later miRNA
		/// matching the same read replaces the earlier value.
		/// </summary>
		public static Dictionary<string,string>found_mature_in_aln=new Dictionary<string,string>();
		/// <summary>
		/// Modification length mapped to the summed read count of rows with that length, kept in
		/// ascending length order for the session file.
		/// </summary>
		public static SortedDictionary<int,int>length_of_mod=new SortedDictionary<int, int>();
		public static Hashtable modicount2=new Hashtable();
		public static Hashtable mature2modidetails=new Hashtable();
		/// <summary>
		/// maturecount maps a miRNA ID to its mature read count, and modicount maps it to the
		/// summed read counts of its modified-read rows. createhashes fills both in the same loop,
		/// and sessionfile reads modicount for every key of maturecount.
		/// </summary>
		public static Hashtable maturecount=new Hashtable();
		public static Hashtable modicount=new Hashtable();
		/// <summary>
		/// Detail records keyed by miRNA ID (mature_*) or by read (modified_*). The plain tables
		/// hold newline-separated text and the "1" variants hold the tab-separated form.
		/// </summary>
		public static Hashtable mature_details=new Hashtable();
		public static Hashtable modified_details=new Hashtable();
		public static Hashtable mature_details1=new Hashtable();
		public static Hashtable modified_details1=new Hashtable();
		public static Hashtable mature_target_details=new Hashtable();
		public static Hashtable modified_target_details=new Hashtable();
		 /// <summary>
		 /// Maps a miRNA ID to its modified reads (3' plus 5') minus its mature count. An entry
		 /// here also marks that the miRNA already has a tab5data row.
		 /// </summary>
		 public static Hashtable datagrid7=new Hashtable();
		 /// <summary>
		 /// One row per miRNA with modified reads: ID, mature sequence, number of listed modified
		 /// reads, mature count, total modified, 3' and 5' modified counts, then an empty eighth
		 /// field that sessionfile fills with a score.
		 /// </summary>
		 public static ArrayList tab5data=new ArrayList();
		 /// <summary>
		 /// Per-miRNA products of the listed read number and the datagrid7 value, in tab5data
		 /// order. mean and sd are computed over these.
		 /// </summary>
		 public static List<double> iList = new List<double>();
		 /// <summary>
		 /// Maps a miRNA ID to the summed read count of its 3' modification rows, with the next
		 /// field doing the same for 5'. Rows are split by whether the type text contains "5".
		 /// </summary>
		 public static Dictionary<string,long>mirna_to_3modification=new Dictionary<string, long>();
		 public static Dictionary<string,long>mirna_to_5modification=new Dictionary<string, long>();
		 /// <summary>
		 /// Percent of all sample reads counted as modified, rounded to a whole number, and its
		 /// complement to 100.
		 /// </summary>
		 public static decimal perTother = 0;
		 public static decimal perTM = 0;
		 public static long total_modified=0;
		 /// <summary>
		 /// Each modification type's share of total_modified in percent, to two decimals.
		 /// </summary>
		 public static decimal a5=0,a3=0,t5=0,t3=0;
		 public static double sd=0.0,mean=0.0;
		 /// <summary>
		 /// Summary strings built by createhashes and written '#'-joined at the top of the session
		 /// file. The l34 to l41 pairs stay empty for modification types that were not requested.
		 /// </summary>
		 public static string l50="",l6="",l7="",l8="",l29="",l31="",l33="",l43="",l39="",l35="",l37="",l41="",l38="",l34="",l36="",l40="";
		 /// <summary>
		 /// Maps an original miRNA ID to a row linking it to another mature miRNA whose read equals
		 /// a trimmed form of it. There is one row per original ID, and the last match wins.
		 /// </summary>
		 public static Hashtable miRNA2miRNA=new Hashtable();
		 /// <summary>
		 /// Added or removed base string mapped to summed read count, one table per modification
		 /// type. frequency_table and sessionfile iterate them in key order.
		 /// </summary>
		 public static SortedDictionary<string,long>prime5addition=new SortedDictionary<string, long>();
		 public static SortedDictionary<string,long>prime3addition=new SortedDictionary<string, long>();
		 public static SortedDictionary<string,long>prime5trimming=new SortedDictionary<string, long>();
		 public static SortedDictionary<string,long>prime3trimming=new SortedDictionary<string, long>();
		 public static string rnahybrid_exe=null;
		 public static string outpath_text=null;
		 public static int number_of_sequences=0;
		 public static int total_size_in_MB=0;
		 /// <summary>
		 /// Sum of read counts parsed from every valid read header in the sRNA fasta, including
		 /// reads below the threshold.
		 /// </summary>
		 public static long total_reads_in_sample=0;
		 /// <summary>
		 /// Sum of the read counts of aligned reads matched to a mature miRNA.
		 /// </summary>
		 public static long total_miRNA_reads_in_sample=0;
		 public static long total_modified_reads_in_sample=0;
		 /// <summary>
		 /// Per-type modified read totals. Each read adds its count to at most one of these,
		 /// guarded by RunNGS's countedreads.
		 /// </summary>
		 public static long total_modified_reads_with_5A=0;
		 public static long total_modified_reads_with_5T=0;
		 public static long total_modified_reads_with_3T=0;
		 public static long total_modified_reads_with_3A=0;
		 /// <summary>
		 /// Option flags are "yes" or stay "No". optionA and optionT are set when either end asks
		 /// for addition or trimming, and RunNGS tests them before the per-end flags.
		 /// </summary>
		 public static string option5 = "No";
		 public static string option3="No";
		 public static string optionA="No";
		 public static string optionT="No";
		 public static string option5A="No",option5T="No",option3A="No",option3T="No";
		 /// <summary>
		 /// Set when a read header has no "_x" count, which also stops RunNGS's scan.
		 /// </summary>
		 public static int finalerror =0;
		/// <summary>
		/// Every output file is written here, the working directory at start-up.
		/// </summary>
		public static string output_folder = Environment.CurrentDirectory;
		/// <summary>
		/// Maps a miRNA ID to its modified read IDs, each followed by '\n'. It is built with += on
		/// a Hashtable entry, so the first append starts from an empty string.
		/// </summary>
		public static Hashtable mature2modi=new Hashtable();
		
		public static Hashtable rna_hybrid_mature=new Hashtable();
		public static Hashtable rna_hybrid_modified=new Hashtable();
		public static Hashtable MAT_seq_2_id=new Hashtable();
		public static Hashtable MOD_seq_2_id=new Hashtable();
		public static int siz=0;
		public static string sessionFile="";
		/// <summary>
		/// Count of file-format problems found by the check methods. Main stops right after the
		/// argument that raised it.
		/// </summary>
		public static int error=0;
		public static decimal NGS_file_size = 0;
		public static string units2 = null;
		public static float TMB = 0;
		public static string units = null;
		/// <summary>
		/// Set to "yes" by -E. Then only modified reads with a count below their mature miRNA's
		/// count are recorded as rows.
		/// </summary>
		public static string other="";
		
		/// <summary>
		/// Parses the flags in one pass and validates each input file as soon as its flag is seen.
		/// It then requires all three files, at least one end and at most one mode per end before
		/// running the pipeline.
		/// </summary>
		static void Main(string[] args)
		{
		
			string sRNA = "";
			string miRNA="";
			string aln ="";
			string text;

			
		// With no arguments only the usage text is printed, and nothing else runs.
		if( args.Length == 0)
		{
		text = "usage: mirmodC.exe <Input parameters> <Modification type> <Options>\n"+
              "<Input parameters>\n"+
              "-f        path to sRNA file (fasta format) \n"+
              "-m        path to miRNA file (fasta format) \n"+
              "-a        path to bowtie generated alignment file \n"+
              "<Modification type> \n"+
              "-5[AT]    5' modification with 'A'ddition and/or 'T'rimming \n"+
              "-3[AT]    3' modification with 'A'ddition and/or 'T'rimming \n"+
              "<Options>\n"+
			  "-E        To search only those modified miRNA reads with read count smaller than mature miRNA \n"+
			  "-t        [int] Read count threshold (default 10).\n"+
              "Example1 : mirmodC.exe -f sRNA.fa -m miRNA.fa -a bowtie.aln -5AT -3T -t 100 \n"+
              "Example2 : mirmodC.exe -f sRNA.fa -m miRNA.fa -a bowtie.aln -E -5T -3A -t 500\n"+
				"Example3 : mirmodC.exe -f sRNA.fa -m miRNA.fa -a bowtie.aln -5AT -3AT -t 600 \n";
			  Console.WriteLine(text);
		} 
		else
		{
			int fRNA=0;
			int fmiRNA = 0;
			int faln=0;
			int D333=0;
			int D55=0;
			int thresh = 10;
			
			for (int i  = 0; i < args.Length; i++)
			 {
				string  arg = args[i];
				
				// -h anywhere prints the usage and exits, even after other flags were handled.
				if (arg.Equals ("-h"))
				 {
					text = "usage: mirmodC.exe <Input parameters> <Modification type> <Options>\n"+
		              "<Input parameters>\n"+
		              "-f        path to sRNA file (fasta format) \n"+
		              "-m        path to miRNA file (fasta format) \n"+
		              "-a        path to bowtie generated alignment file \n"+
		              "<Modification type> \n"+
		              "-5[AT]    5' modification with 'A'ddition and/or 'T'rimming \n"+
		              "-3[AT]    3' modification with 'A'ddition and/or 'T'rimming \n"+
		              "<Options>\n"+
					  "-E        To search only those modified miRNA reads with read count smaller than mature miRNA \n"+
					  "-t        [int] Read count threshold (default 10).\n"+
		              "Example1 : mirmodC.exe -f sRNA.fa -m miRNA.fa -a bowtie.aln -5AT -3T -t 100 \n"+
		              "Example2 : mirmodC.exe -f sRNA.fa -m miRNA.fa -a bowtie.aln -E -5T -3A -t 500\n"+
						"Example3 : mirmodC.exe -f sRNA.fa -m miRNA.fa -a bowtie.aln -5AT -3AT -t 600 \n";
					  Console.WriteLine(text);
					  Environment.Exit(0);
				}
				
				// Each file flag takes the next argument as its path. A missing file ends the
				// program inside the check method, while a format problem only increments error.
				if (arg.Equals("-f"))
				 {
					sRNA=args[i+1];
					Program obj = new Program();
					obj.checkfasta(sRNA);
					fRNA=1;
				}
				
				if (arg.Equals("-m"))
				 {
					miRNA=args[i+1];
					Program obj = new Program();
					obj.checkfasta2(miRNA);
					fmiRNA=1;
				}
				if (arg.Equals("-a"))
				 {
					aln=args [i+1];
					Program obj = new Program();
					obj.checkalignment(aln);
					faln=1;
				}
				
				// D55 and D333 count how many 5' and 3' mode flags appear, so repeating or
				// combining them is rejected below. Each flag also sets the matching end, kind and
				// end-plus-kind option strings.
				if (arg.Equals("-5A")) {
					D55+=1;    
					option5="yes";
					optionA="yes";
					option5A="yes";
				}
				
				
				if (arg.Equals("-5T")) {
					D55+=1;
					option5="yes";
					optionT="yes";
					option5T="yes";
				}
				
				
				
				if (arg.Equals("-5AT")) {
					D55+=1;
					option5="yes";
					optionA="yes";
					optionT="yes";
					option5A="yes";
					option5T="yes";
				}
				
				
				if (arg.Equals("-3A")) {
					D333+=1;
					option3="yes";
					optionA="yes";
					option3A="yes";
				}
				
				
				if (arg.Equals("-3T")) {
					D333+=1;
					option3="yes";
					optionT="yes";
					option3T="yes";
				}
				
				
				
				if (arg.Equals("-3AT")) {
					D333+=1;
					option3="yes";
					optionA="yes";
					optionT="yes";
					option3A="yes";
					option3T="yes";
				}
				
				
				if (arg.Equals("-E")) {
					other="yes";
				}
				
				
				// Takes the following argument as the minimum read count a read needs to be
				// searched; the default is 10.
				if (arg.Equals("-t"))
				 {
					thresh = int.Parse(args[i+1]);
				}
				
				// Checked after every argument, so processing stops right after the first file
				// that failed a format check.
				if( error>0)
				 {
				 	Console.WriteLine("Too many fatal errors !!!");
				 	Environment.Exit(0);
				}
			}
			
			if (fRNA==0)
			{
				Console.WriteLine("sRNA fasta file not found!!! please provide this file with -f option");
				Environment.Exit(0);															
			}
			if (fmiRNA==0) {
				Console.WriteLine("miRNA fasta file not found!!! please provide this file with -m option");
				Environment.Exit(0);				
			}
			
			if (faln==0)
			{
				Console.WriteLine("Bowtie generated alignment file not found!!! please provide this file with -a option");
				Environment.Exit(0);								
			}
			
			// At least one end must be requested. Each counter was raised once per mode flag for
			// its end.
			if (D55==0 && D333==0) {
				Console.WriteLine("You forgot to specify the modification type to be searched \nSpecify 'either -5A' or '-5T' or '-5AT' and/or '-3A' or '-3T' or '-3AT' !!!");
				Environment.Exit(0);								
				
			}
			
			if(D55>1)
			{
				Console.WriteLine("Cannot specify modification type two or more times \nSpecify 'either -5A' or '-5T' or '-5AT' !!!");
				Environment.Exit(0);								
				
			}
			
			
			if(D333>1)
			{
				Console.WriteLine("Cannot specify modification type two or more times \nSpecify 'either -3A' or '-3T' or '-3AT' !!!");
				Environment.Exit(0);								
				
			}
			else{
			
			// Initialize also runs findMaturemiRNA and RunNGS, so when it returns, every static
			// table the report steps read is filled. createhashes must run before sessionfile,
			// which writes the summaries, tab5data, mean and sd that createhashes sets.
			Program p=new Program();
			p.Initialize(aln,miRNA,sRNA,thresh);
			
			
			p.miRNATomiRNA();
			p.frequency_table();
			p.createhashes();
			p.sessionfile();
			
			Console.WriteLine("Please find the .mod file in current working directory. This file can open loaded in windows based GUI version of miRMOD !!!");
			
			}
			
			
			
		}
		
		}
		
		/// <summary>
		/// Reads the alignment file line by line with the same pattern checkalignment uses, taking
		/// the first tab field as the read ID and the field after the numeric offset as the aligned
		/// sequence. Every line must match; after reading, any bad line ends the program. On
		/// success it passes the fasta paths and thresh on to findMaturemiRNA.
		/// </summary>
		public void Initialize(string filename_aln,string filename,string filename_ngs,int thresh)
		{
			
				int checkaln;
				int i=0;
				// For the line "r1_x50\t+\tchr1\t100\tTGAGGTAG\tIIII\t0", group 1 is "r1_x50" and
				// group 2 is "TGAGGTAG".
				string movr="(.*)\\t[\\-\\+]\\t.*\\t\\d*\\t(\\w*)\\t.*";
				checkaln=0;
				
				Console.WriteLine("Processing ... "+filename_aln);
				StreamReader sraln=new StreamReader(filename_aln);
				string tementry;
				MatchCollection mhaln;
				string genomeid;
				string alnseqe;
				
				
				do
				 {
					 	tementry=sraln.ReadLine();
						mhaln=Regex.Matches(tementry,movr);

					if(mhaln.Count!=0)
					{
						 genomeid=mhaln[0].Groups[1].Value.ToString().Replace("\\s",string.Empty);
						 alnseqe=mhaln[0].Groups[2].Value.ToString().Replace("\\s",string.Empty);
						 
						 // Sequences are keyed in lower case so that findMaturemiRNA's lookups
						 // ignore case.
						 ali_seq_to_id[alnseqe.ToLower()]=genomeid;
						 ali_ID[genomeid]="1";
						i+=1;
					}
					 
					
					else{
						
					Console.WriteLine("Error in Line: "+(i+1).ToString()+" ====> "+tementry+"\n");
						error+=1;
					
					
					checkaln+=1;
						
					}
					
				} while(!sraln.EndOfStream);
				
				sraln.Close();
				sraln.Dispose();
				
				// checkaln counts unmatched lines. Any nonzero value aborts before miRNAs are
				// matched.
				if(checkaln==0){
					
					Console.WriteLine("Alignment file uploaded successfully...!!!");
						DateTime end = DateTime.Now;
				Console.WriteLine("> End Time: "+end.ToString()+"\n");
					
				findMaturemiRNA(filename,filename_ngs,thresh);
				} else{
				
				Console.WriteLine("!!! Error in alignment file format !!! \n");
				Environment.Exit(0);
				}
			
		}
		
		/// <summary>
		/// Writes miRNA2miRNA_OTG.xls, with a header row and one stored row per original miRNA, but
		/// only when RunNGS recorded at least one link. Otherwise no file is created.
		/// </summary>
		private void miRNATomiRNA()
		{
			
			if(miRNA2miRNA.Keys.Count==0)
			{
			}
			else
			{
			
			 StreamWriter sr50=new StreamWriter(output_folder+"/miRNA2miRNA_OTG.xls");
			string tab2l="Orignal miRNA ID"+'\t'+"Orignal miRNA sequence"+'\t'+"Orignal miRNA count"+'\t'+"New miRNA ID"+'\t'+"New miRNA sequence"+'\t'+"Modified sequence"+'\t'+"New miRNA count";
			
			sr50.WriteLine(tab2l);		

			foreach(string newid in miRNA2miRNA.Keys)
			{
			sr50.WriteLine(miRNA2miRNA[newid].ToString());
		
			}
			
			
			sr50.Close();
			
			
		}
		}
			
			
		
		
		
		
		/// <summary>
		/// Writes FrequencyTable_OTG.xls with one section per modification type that has data, in
		/// the order 3' addition, 5' addition, 3' trimming, 5' trimming. Each section is a title
		/// line, a tab-separated row of the base strings in key order, and a row of their read
		/// counts as a percentage of that type's deduplicated read total. Empty types only print a
		/// console note, and the file is created even when all four are empty.
		/// </summary>
		private void frequency_table()
		{
		
			StreamWriter sr=new StreamWriter(output_folder+"/FrequencyTable_OTG.xls");
			
			
			if(prime3addition.Keys.Count==0)
				{
					
						if (option3A.Equals("yes")) {
						Console.WriteLine("No 3' addition found");
					} else {
						Console.WriteLine("No 3' addition data for you ");	
					}
				}
				
				else
				{
					
					
					
					int tempprimecount=0;
					string[] newmatturemodstring3p=new string[prime3addition.Keys.Count];
					string tem4="";
					
					sr.WriteLine("3' addition");
					
					foreach(string key in prime3addition.Keys)
					 {
						
						// Percent rounded to three decimals. A key with 40 reads when
						// total_modified_reads_with_3A is 120 gives 4000/120 = 33.333%.
						decimal val3p=Math.Round((Convert.ToDecimal(prime3addition[key])*100)/total_modified_reads_with_3A,3);
						
						
						newmatturemodstring3p[tempprimecount]=val3p.ToString()+"%";
						
						tempprimecount+=1;
						sr.Write(key+"\t");
						tem4=tem4+val3p.ToString()+"%"+"\t";
						
					}
					
					sr.Write("\n");
					sr.WriteLine(tem4);
					
					
				}
				
				
				if(prime5addition.Keys.Count==0)
				{
					
						if (option5A.Equals("yes")) {
						Console.WriteLine("No 5' addition found");
					} else {
						Console.WriteLine("No 5' addition found");	
					}
					
						
				}
				
				else{
					
					
					
					
					
					
					int tempprimecount1=0;
					string[] newmatturemodstring5p=new string[prime5addition.Keys.Count];
					sr.WriteLine("5' addition");
					string tem5="";
					
					foreach(string key in prime5addition.Keys)
					{
						decimal val5p=Math.Round((Convert.ToDecimal(prime5addition[key])*100)/total_modified_reads_with_5A,3);
						newmatturemodstring5p[tempprimecount1]=val5p.ToString()+"%";
						
						tempprimecount1+=1;
						
						sr.Write(key+"\t");
						tem5=tem5+val5p.ToString()+"%"+"\t";
					}
					sr.Write("\n");
					sr.WriteLine(tem5);
					
				}
				
				
				
				if(prime3trimming.Keys.Count==0)
				{
						if (option3T.Equals("yes")) {
						Console.WriteLine("No 3' trimming found");
					} else {
					}
						
				}
				
				else
				{
					
					
					
					int tempprimecount2=0;
					string[] newmatturemodstring3pt=new string[prime3trimming.Keys.Count];
					sr.WriteLine("3' Trimming");
					string tem6="";
					
					foreach(string key in prime3trimming.Keys)
					{
						
						decimal val3pt=Math.Round((Convert.ToDecimal(prime3trimming[key])*100)/total_modified_reads_with_3T,3);
						newmatturemodstring3pt[tempprimecount2]=val3pt.ToString()+"%";
						
						tempprimecount2+=1;
						sr.Write(key+"\t");
						
						tem6=tem6+val3pt.ToString()+"%"+"\t";
					}
					
					
					sr.Write("\n");
					sr.WriteLine(tem6);
					
					
					
				}
				
				
				
				if(prime5trimming.Keys.Count==0)
				{
					
							if (option5T.Equals("yes")) {
						Console.WriteLine("No 5' trimming found");
					} else {
					}				
					
				}
				

				else
				{
					
					
					
					int tempprimecount3=0;
					string[] newmatturemodstring5pt=new string[prime5trimming.Keys.Count];
					
					sr.WriteLine("5' Trimming");
					string tem7="";
					
					foreach(string key in prime5trimming.Keys)
					{
						
						
						decimal val5pt=Math.Round((Convert.ToDecimal(prime5trimming[key])*100)/total_modified_reads_with_5T,3);
						newmatturemodstring5pt[tempprimecount3]=val5pt.ToString()+"%";
						
						tempprimecount3+=1;
						sr.Write(key+"\t");
						tem7=tem7+val5pt.ToString()+"%"+"\t";
					}
					sr.Write("\n");
					
					sr.WriteLine(tem7);
					
				}
				
				sr.Close();
				
		}
		
		
		
		/// <summary>
		/// Checks only the first line of the sRNA fasta. It must contain '&gt;' and end in "_x"
		/// plus digits, the read-count suffix RunNGS later parses. Either failure increments error
		/// so Main stops, and a missing file exits at once.
		/// </summary>
		public void checkfasta(string filename)
		{
		
			if(File.Exists(filename))
				{
					
				int file_cnt=0;	
				StreamReader sr=new StreamReader(filename);
				Regex match=new Regex(">");
				string ch=sr.ReadLine();
				
				
				sr.Close();
				
				StreamReader sr1=new StreamReader(filename);
				Match m2=match.Match(ch);
				
				
				
				if(!m2.Success)
				{
				Console.WriteLine("Error in fasta file "+filename+" : It does not look like fasta file");
				error+=1;
										file_cnt+=1;
				} 
				else
				{
					
					/// added to match the fasta header to alingment file for special characters
				Regex rghn=new Regex("_x(\\d*)$");
				Match m=rghn.Match(ch);
				if(!m.Success )
				{
						Console.WriteLine("Error in fasta header. Reads ID in fasta file does not have correct syntax. Please refer user manual and sample files\n");
						error+=1;
										file_cnt+=1;
				}
				else{
					Console.WriteLine("Fasta File "+filename+" uploaded...!!!");
				}
				}
				
				
					
					
					
					
									
				} else 
				{
					
					
					Console.WriteLine("sRNA fasta file "+filename+" not found !!!");
					Environment.Exit(0);
					
				}
				
		
		}
		
		/// <summary>
		/// Checks only that the first line of the miRNA fasta contains '&gt;'. A failure increments
		/// error, and a missing file exits at once.
		/// </summary>
		public void checkfasta2(string filename)
		{
		
			if(File.Exists(filename))
				{
					
				int exactCount2 =(from line in File.ReadAllLines(filename) select line).Count();
				exactCount2 = (exactCount2+1)/2;
				StreamReader sr=new StreamReader(filename);
				Regex match=new Regex(">");
				string ch=sr.ReadLine();
				
				
				sr.Close();
				
				StreamReader sr1=new StreamReader(filename);
				Match m2=match.Match(ch);
				
				
				
				if(!m2.Success)
				{
					error+=1;
					
				Console.WriteLine("Error in fasta file "+filename+" : It do not looks like fasta file !!!");
				} 
				
					
					else
					{
					Console.WriteLine("miRNA fasta file "+filename+" uploaded succesfully !!!");
				}
		
				} else 
				{
					Console.WriteLine("miRNA fasta file "+filename+" not found !!!");
					Environment.Exit(0);
					
				}
				
			
		}
		
		/// <summary>
		/// Tests only the first alignment line, which must match the pattern Initialize uses. Its
		/// read ID must also contain "_x" plus digits somewhere, because findMaturemiRNA and RunNGS
		/// take read counts from that suffix. Failures increment error, and a missing file exits.
		/// </summary>
		public void checkalignment(string filename_aln)
		{
			if(File.Exists(filename_aln))
				{
					
					StreamReader aln=new StreamReader(filename_aln);
				
				string aln1=aln.ReadLine();
				string movr="(.*)\\t[\\-\\+]\\t.*\\t\\d*\\t(\\w*)\\t.*";
				MatchCollection mhaln=Regex.Matches(aln1,movr);
				
				if(mhaln.Count==0)
				{
					
					Console.WriteLine("Error in alignment file format. Please refer sample files provided with package \n");
					error+=1;
					
				}
				else{
				
				string genomeid=mhaln[0].Groups[1].Value.ToString().Replace("\\s",string.Empty);
				Regex rghn=new Regex("_x(\\d*)");
				Match m=rghn.Match(genomeid);
				if(!m.Success )
				{
						error+=1;
						Console.WriteLine("Error in alignment file.It seems that header of sRNA reads were not procssed correctly before aligning to reference genome or pre-miRNA. Please refer user manual and sample files\n");
				}
				else{
					Console.WriteLine("Alignment file "+filename_aln+" uploaded...!!!");
				}
				
				}
				
				}
				
				else
				{
						Console.WriteLine("Alignment file "+filename_aln+" not found !!!");
						Environment.Exit(0);
						
					
					}
				
		}
		
		
		
		/// <summary>
		/// Reads the miRNA fasta as header/sequence pairs and looks up an aligned read with the
		/// same sequence for each mature sequence, falling back to its reverse complement. Each hit
		/// records the read ID's "_x" count in found_mature_in_aln and total_miRNA_reads_in_sample.
		/// If no miRNA is found the program exits; otherwise RunNGS scans the reads with the same
		/// threshold.
		/// </summary>
		public void findMaturemiRNA(string filename,string filename_ngs,int thresh)
		{
		
			
							string tentry;
							Hashtable hashofmature=new Hashtable();
							StreamReader sr=new StreamReader(filename);
							Regex match=new Regex(">");
							tentry=sr.ReadLine();
							
							
							sr.Close();
							
							StreamReader sr1=new StreamReader(filename);
							Match m2=match.Match(tentry);
							// flagr is 1 right after a header, so the next non-empty line is
							// always read as that header's sequence, even if it starts with '>'.
							// Each sequence is expected on a single line.
							int flagr=0;
							int er=1;
							string header2 = null;
							string tempseq = null;
							Regex match2=new Regex("_x(\\d*)");
							Regex match3 = new Regex("\\|");
						
							int countofmiRNAfasta=0;
							if(m2.Success)		// Fasta entry at line 1
							{
								
								
								do
								{
									
									tentry=sr1.ReadLine();
								
									
									// Blank lines are skipped entirely and do not reset flagr.
									if(tentry!="") {
									
									Match m1=match.Match(tentry);
									
									if(m1.Success&&flagr!=1)
									{
										
										// The miRNA ID is the header with '>' and all whitespace
										// removed, cut at the first '|'. For ">mir-1 | x" that
										// gives "mir-1".
										header2=Regex.Replace(tentry,">",string.Empty);
										tempseq=Regex.Replace(header2,"\\s",string.Empty);
										
										Match m31=match3.Match(tempseq);

										if(m31.Success)
										{
											
											string newheader = Regex.Replace(tempseq,"\\|.*$",string.Empty);
											 
											tempseq=newheader;
										}
										
										er+=1;
										flagr=1;
										
										
									}
									
									
									else
									{
										
										
													
									
													string header3=tentry.Replace("\\s",string.Empty);
									// The lookup is case-insensitive because both sides are
									// lower-cased.
									if(ali_seq_to_id.ContainsKey(header3.ToLower()))
									{
										
										
										string val_var=ali_seq_to_id[header3.ToLower()].ToString();
										
										
										Match m4=match2.Match(val_var);
										
										
										
										if(m4.Success)
										{
											// Captures[0] is the whole match, for example "_x240"
											// in "r7_x240", so removing "_x" leaves 240. A matched
											// read ID without the suffix ends the program.
											countofmiRNAfasta=int.Parse((m4.Captures[0].ToString()).Replace("_x",string.Empty));
											
											// The value layout is sequence, miRNA ID, count.
											// RunNGS parses it back with a three-group pattern, so
											// the order matters.
											found_mature_in_aln[val_var]=header3+"\t"+tempseq+'\t'+countofmiRNAfasta.ToString();
											
											total_miRNA_reads_in_sample+=countofmiRNAfasta;
											
										}
										else
										{
											
											Console.WriteLine("Error in ID format of alignment file. read count missing in ID "+val_var+"\n");
											Environment.Exit(0);
											
											
										}
										
										
									}
									
									else
									{
										
										// Second chance using the reverse complement. The stored
										// sequence is still the miRNA's own, not the reversed one.
										string header4=ReverseString(header3);
										
										
										
										if(ali_seq_to_id.ContainsKey(header4.ToLower()))
										{
											
											
											string val_var=ali_seq_to_id[header4.ToLower()].ToString();
											
											
											Match m4=match2.Match(val_var);
											
											
											
											if(m4.Success)
											{
												countofmiRNAfasta=int.Parse((m4.Captures[0].ToString()).Replace("_x",string.Empty));
												
												found_mature_in_aln[val_var]=header3+"\t"+tempseq+'\t'+countofmiRNAfasta.ToString();
												
												total_miRNA_reads_in_sample+=countofmiRNAfasta;
												
											}
											else
											{
												
												Console.WriteLine("Error in ID format of alignment file. read count missing in ID "+val_var+"\n");
												Environment.Exit(0);
												
												
											}
											
											
										}
										
										
										
									}
										
									
									flagr=0;
								}
								}
								} while(sr1.Peek()!=-1);
								
								
								if(found_mature_in_aln.Count==0)
								{
									Console.WriteLine("No miRNA is mapped to genome. Please upload different miRNAs. Cannot processed further!!!");										Environment.Exit(0);
									
								}
								
								else{
									
									Console.WriteLine("Fasta file "+filename+" Uploaded successfully");
									Console.WriteLine("Found "+found_mature_in_aln.Count.ToString()+" miRNAs in alignment file");
									Console.WriteLine("Finding miRNA modification. Each 'I' represents one modification found in the dataset\n");
									
									
									RunNGS(filename_ngs,thresh);
								}
								
								
								
							}
							
							
							
							
							else
							{
								
								Console.WriteLine("ERROR: No fasta file header found: line 1");
								
								Environment.Exit(0);
							}
							
		}
		/// <summary>
		/// Returns the reverse complement of an upper-case DNA string; for example, "AACG" gives
		/// "CGTT". Any other character, including lower-case letters and U, is dropped. An empty
		/// input gives null, because the result starts as null and nothing is appended.
		/// </summary>
		public static string ReverseString(string s)
		{
			    char[] arr = s.ToCharArray();
			    Array.Reverse(arr);
			    string revstring=null;
			    
			    foreach(char c in arr)
			    {
			    	
			    	
			    	if(c.Equals('A'))
			    	{
			    		revstring+="T";
			    	}
			    	
			    	if(c.Equals('T'))
			    	{
			    		revstring+="A";
			    	}
			    	
			    	if(c.Equals('C'))
			    	{
			    		revstring+="G";
			    	}
			    	
			    	if(c.Equals('G'))
			    	{
			    		revstring+="C";
			    	}
			    	
			    	
			    }
			    	
			    
			    return revstring;
		}
		/// <summary>
		/// Turns final_array_output into per-miRNA and per-read tables, the modification-length
		/// histogram, the summary strings and percentages, and the tab5data rows with the score
		/// inputs iList, mean and sd. It reads rows by field index, so it depends on the row layout
		/// RunNGS writes.
		/// </summary>
		private void createhashes()
			{
				int numofseq=0;
				int resultMan = 0;
				int tableer=0;
				int tabler=0;
				string newid="";
				
				
				
				SortedDictionary<string, int> dict = new SortedDictionary< string, int>();
				
				foreach(string line in final_array_output)
				{
					
					
					
					char[] delimiterChars =	{	'\t' };
					
					string[] arr = line.Split(delimiterChars);
					
					// length of modification
					
					numofseq+=arr[5].Length;
					
					// Histogram keyed by the length of the added or removed bases and weighted by
					// read count. Rows with "A" (50 reads), "G" (10) and "TT" (20) give {1: 60, 2:
					// 20}.
					if(length_of_mod.ContainsKey(arr[5].Length))
					{
						
						int s1=Convert.ToInt32(arr[3]);
						int abc=length_of_mod[arr[5].Length] + s1;
						length_of_mod.Remove(arr[5].Length);
						length_of_mod.Add(arr[5].Length,abc);
					}
					else
					{
						int s1=Convert.ToInt32(arr[3]);
						length_of_mod.Add(arr[5].Length,s1);
							
					}
					
					
					
					
					// [ Now processing of the output and making hash for various parameters]
					
					
					modified_details[arr[0]+@"\"+arr[2]]="Count: "+arr[3]+"\nSequence: "+arr[8]+"\nlength : "+arr[9]+"\nModification type: "+arr[4]+"\nModified sequence: "+arr[5]+"\n";
					
					// Keyed by read ID alone, so a read recorded against several miRNAs keeps only
					// its last row here. modified_details keys by miRNA and read together.
					modified_details1[arr[2]]=arr[3]+"\t"+arr[8]+"\t"+arr[9]+"\t"+arr[4]+"\t"+arr[5];
					
					maturecount[arr[0]]=int.Parse(arr[1]);
						// The first row of a miRNA also stores its mature details. Later rows only
						// add their read count to modicount.
						if(modicount.ContainsKey(arr[0]))
					{
						modicount[arr[0]]=(int.Parse(modicount[arr[0]].ToString()) + int.Parse(arr[3]));
							
					}
					
					else{
						mature_details[arr[0]]="Count: "+arr[1]+"\nSequence: "+arr[6]+"\nlength : "+arr[7]+"\n";
						
						mature_details1[arr[0]]=arr[1]+"\t"+arr[6]+"\t"+arr[7];
					
					
										modicount[arr[0]]=int.Parse(arr[3]);

 					}
					
					
					
					
					tableer+=1;
						tabler+=1;
						
						newid=arr[0].ToString();
						
						// Type text containing "5" (5' trimming or 5' addition) goes to the 5'
						// total; every other row goes to the 3' total.
						Regex matchm31=new Regex("5");
						Match m=matchm31.Match(arr[4]);
						
						
						int iter=int.Parse(arr[3]);
						if(m.Success)
						{
							
							
							
							
							
							if(mirna_to_5modification.ContainsKey(newid))
							{
								
								mirna_to_5modification[newid]=mirna_to_5modification[newid] +iter;
								
							}
							
							
							else
							{
								
								
								
								
								mirna_to_5modification[newid]=iter;
								
								
								
							}
							
						}
						
						
						
						else
                    {
                    	
                    	if(mirna_to_3modification.ContainsKey(newid))
                    	{
                    		mirna_to_3modification[newid]=mirna_to_3modification[newid] +iter;
									
                    	}
                    	
                    	
                    	else
                    	{
                    		mirna_to_3modification[newid]=iter;
                    		
                    	}
                    }
                    
														
						
					
				}
				
				// Average length of modifications
				int templen= numofseq/Math.Max(final_array_output.Count,1);
				// Integer average length of the modified base strings over all rows. The Math.Max
				// just above keeps an empty output from dividing by zero.
				l43 = templen.ToString();
				
				string trv1=maturecount.Count.ToString();
				l6 = trv1.ToString();
				l7 =tableer.ToString();
				l50 = found_mature_in_aln.Count().ToString();
				foreach(string key in modicount.Keys)
				{
					dict.Add(key.ToString(), int.Parse((modicount[key]).ToString()));
				}
				
				
				// Picks the miRNA with the most modified reads. Ties go to the alphabetically
				// first ID, because dict is sorted by key and the ordering keeps that order. An
				// empty table yields "None with 0".
				KeyValuePair<string, int> pair = (from d1 in dict orderby d1.Value descending select d1).DefaultIfEmpty(new KeyValuePair<string, int>("None", 0)).First();
				
				string keyV = pair.Key;
				int valueV = pair.Value;
				l8 = keyV.ToString()+" with "+valueV.ToString()+" modified reads";
				
				// Sum of the four per-type totals. Each read is counted in at most one of them, so
				// this counts each modified read once.
				total_modified = total_modified_reads_with_3A+total_modified_reads_with_3T+total_modified_reads_with_5A+total_modified_reads_with_5T;
				// Rounded to a whole percent of all sample reads. For example, 300 modified reads
				// out of 1200 gives 25, so perTother is 75.
				perTM=Math.Round((Convert.ToDecimal(total_modified*100)/total_reads_in_sample),0);
				perTother = (100 - perTM);
				l29=total_reads_in_sample.ToString();
				l31=total_miRNA_reads_in_sample.ToString();
				l33=total_modified.ToString();
				
				// Each type's share of total_modified to two decimals. Math.Max turns a zero total
				// into a divisor of 1, giving 0.
				a5=Math.Round((Convert.ToDecimal(total_modified_reads_with_5A*100)/Math.Max(total_modified,1)), 2);
				 a3=Math.Round((Convert.ToDecimal(total_modified_reads_with_3A*100)/Math.Max(total_modified,1)), 2);
				 t5=Math.Round((Convert.ToDecimal(total_modified_reads_with_5T*100)/Math.Max(total_modified,1)), 2);
				 t3=Math.Round((Convert.ToDecimal(total_modified_reads_with_3T*100)/Math.Max(total_modified,1)), 2);
				
						
				// Label/value pairs are filled only for requested types, leaving the others empty
				// in the session header.
				if(option5A.Equals("yes"))
				{
				l38="Total number of reads with 5' addition: ";
				l39=total_modified_reads_with_5A.ToString()+" ("+a5.ToString()+"%)";
				}
				
				if(option3A.Equals("yes"))
				{
					l34="Total number of reads with 3' addition: ";
				l35=total_modified_reads_with_3A.ToString()+" ("+a3.ToString()+"%)";
				}
				
				if(option5T.Equals("yes"))
				{
					l36="Total number of reads with 5' trimming: ";
				l37=total_modified_reads_with_5T.ToString()+" ("+t5.ToString()+"%)";
				}
				
				if(option3T.Equals("yes"))
				{
					l40="Total number of reads with 3' trimming: ";
				l41=total_modified_reads_with_3T.ToString()+" ("+t3.ToString()+"%)";
				}
				
				
				/// Calculation of 3 step method
				
				int numOfseqs=0;
				int pquantityer=0;
				string header="";
				long countofthatentry=0;
				long totalmodifiedvalue=0;
				long countofseq=0;
				string alignkid="";
				long count_five_count=0;
				long count_three_count=0;
				long totalmodtemp=0;
				
				
				foreach(string line in final_array_output)
				{
					
					
					
					char[] delimiterChars =	{	'\t' };
					
					string[] arr = line.Split(delimiterChars);
					
					
					newid=arr[0].ToString();
					/// If hash contains this ID then no computation will perform
					if(datagrid7.ContainsKey(newid))
					{
					}
					
					else{
						
						// Only the first row of each miRNA builds a tab5data row. The 3' and 5'
						// sums come from the first loop's totals, so they cover all of that
						// miRNA's rows.
						if(mirna_to_3modification.ContainsKey(newid))
						{
							
							count_three_count=mirna_to_3modification[newid];
							
						}
						
						if(mirna_to_5modification.ContainsKey(newid))
						{
							count_five_count=mirna_to_5modification[newid];
						}
						
						countofthatentry= Convert.ToInt64(arr[1]);
						countofseq=Convert.ToInt64(arr[3]);
						totalmodifiedvalue=count_three_count+count_five_count;
						// Example: mature count 100, 3' sum 150 and 5' sum 30 give a total of 180
						// and a datagrid7 value of 80. The value is negative when the mature read
						// outnumbers its modified reads.
						totalmodtemp=totalmodifiedvalue-countofthatentry;
						
						datagrid7[newid]=totalmodtemp;
						
						
						// mature2modi has an entry for each miRNA that has a row, because every
						// row was added together with an append there. The split counts its listed
						// read IDs.
						alignkid=mature2modi[newid].ToString();
						
						char[] delimiterChars1 =	{	'\n' };
					
						
						string[] arr1 = alignkid.Split(delimiterChars1, StringSplitOptions.RemoveEmptyEntries);
						// The trailing tab makes the row split into eight fields with the last one
						// empty, which sessionfile overwrites with the score.
						header=newid+"\t"+arr[6].ToString()+'\t'+arr1.Length+'\t'+arr[1].ToString()+"\t"+totalmodifiedvalue+"\t"+count_three_count+'\t'+count_five_count+"\t";
						tab5data.Add(header);
						// clearing these variables to ready for next entry
						count_three_count=0;
						// Resetting both sums matters: a miRNA with only 5' rows would otherwise
						// reuse the previous miRNA's 3' sum.
						count_five_count=0;
					}
					
				}
				
				
				
				foreach(string line in tab5data)
				{
					
					
					
					char[] delimiterChars =	{	'\t' };
					
					string[] arr = line.Split(delimiterChars);
					
					
					newid=arr[0].ToString();
					numOfseqs = int.Parse(arr[2]);
					pquantityer =Convert.ToInt32(datagrid7[newid]);
								
					// resultMan is the number of listed reads times the datagrid7 value; for
					// example, 4 reads and 80 give 320.
					resultMan = numOfseqs*pquantityer;
					
					iList.Add(resultMan);				
				}
				
				 sd=getStandardDeviation(iList);
		          
				
				// DefaultIfEmpty makes the mean 0 when no miRNA has modified reads.
				mean = iList.DefaultIfEmpty().Average();
				
				
				double degffa2=0;
				
				foreach(string line in tab5data)
				{
					
					
					
					char[] delimiterChars =	{	'\t' };
					
					string[] arr = line.Split(delimiterChars);
					
					
					newid=arr[0].ToString();
					numOfseqs = int.Parse(arr[2]);
					pquantityer =Convert.ToInt32(datagrid7[newid]);
								
					resultMan = numOfseqs*pquantityer;
					
					degffa2=(resultMan-mean)/sd;
					
					arr[7]=degffa2.ToString();
					
					
				}
				
				
			}
		
		/// <summary>
		/// Sums the squares of the values, divides by the count minus one, subtracts the squared
		/// mean and returns the square root. For the values 2 and 4: 20 / 1 = 20, minus 3 squared
		/// gives 11, so the result is about 3.317.
		/// </summary>
		private double getStandardDeviation(List<double> doubleList)
			        {
			            double average = doubleList.DefaultIfEmpty().Average();
			            double sumOfSquaresOfDifferences = 0.00;
			            double sums=0.00;
			            foreach (double value in doubleList)
			            {
			            	sums=value;
			                    sumOfSquaresOfDifferences =sumOfSquaresOfDifferences+ sums * sums;
			            }
			            double degfree = sumOfSquaresOfDifferences/(doubleList.Count-1);
			            return Math.Sqrt(degfree-(average*average));
			        }
			
		
		
		
		
/// <summary>
/// Streams the sRNA fasta one character at a time, cutting a record at each '&gt;' and at the end
/// of the stream. Reads whose "_x" count reaches readthresh are compared with every matched mature
/// miRNA. Reads present in the alignment are tested for 5' then 3' trimming, and other reads for 5'
/// then 3' addition. Each hit updates the prime tables, final_array_output, mature2modi,
/// miRNA2miRNA and the per-type totals.
/// </summary>
public static void RunNGS(string filename_ngs,int readthresh)
		{
		int classrnaresult=0;
		string header=null;
		
		long low=0;
		// Holds read IDs already added to a per-type total. A read that hits several miRNAs or
		// types adds its count only once, to the first type it hit.
		Hashtable countedreads=new Hashtable();
		int countofentry=0;
		
		Regex match2=new Regex("_x(\\d*)");
		StreamReader sr_ngs=new StreamReader(filename_ngs);
		string newmatturemod2=null;
		string newmatturemod1=null;
		string modline=null;
		int entrystarted=0;
		
		
		Regex match=new Regex(">");
		
	do	{
		
		/// code to read bytes in entry
					
					char prime = Convert.ToChar( sr_ngs.Read() );
					// At the end of the stream the last character has not been stored yet, so it
					// is appended before the final record is processed.
					if( prime != '>' && sr_ngs.EndOfStream ) newmatturemod1 += prime.ToString();
					if( prime == '>' || sr_ngs.EndOfStream ) {
						
						// entrystarted is 0 only for any text before the first '>', which is not a
						// record.
						if (entrystarted != 0) {
							
							low+=System.Text.Encoding.UTF8.GetByteCount(newmatturemod1);
							
							// The first element is the header (its '>' was consumed as the
							// delimiter) and the second is the sequence. Trim removes a trailing
							// carriage return, and only a single-line sequence is read.
							string[] newarrofarr=newmatturemod1.Split(new char[]{'\n'});
							
							header=newarrofarr[0].Trim();
							newmatturemod2=newarrofarr[1].Trim();
							// Get a Match object from this test subject
							Match m2=match2.Match(header);
							
							if(m2.Success)
							{
								countofentry=int.Parse((m2.Captures[0].ToString()).Replace("_x",string.Empty));
								// Every read with a valid header adds to the sample total before
								// the threshold test, which admits counts equal to readthresh.
								total_reads_in_sample+=countofentry;
								/// to take input of read Threshold
								
								if(readthresh<=countofentry)
								{
									
									// Aligned reads are only tested as shorter forms of a mature
									// miRNA, so they get the trimming search. Reads absent from
									// the alignment get the addition search.
									if(ali_ID.ContainsKey(header))
									{
										if(optionT. Equals("yes"))
										{
											
											string re4= "(.*)\\t(.*)\\t(\\d*)";
											
											// Every matched mature miRNA is tested against each
											// qualifying read, so one read can produce rows for
											// several miRNAs.
											foreach(string maturereadid in found_mature_in_aln.Keys)
											{
												
												MatchCollection mn=Regex.Matches(found_mature_in_aln[maturereadid],re4,RegexOptions.IgnoreCase);
												
												string mirnaid=mn[0].Groups[2].Value.Replace("\\s",string.Empty);
												string mirnaseq=mn[0].Groups[1].Value.Replace("\\s",string.Empty);
												    
												
												int mirnacount=int.Parse(mn[0].Groups[3].Value);
												
												// The read sequence goes into the pattern as is. For
												// mature "TGAGGTAGTAG" and read "GGTAGTAG", the
												// group captures "TGA", the bases trimmed from the
												// 5' end.
												string re9="^([ATGC]+)"+newmatturemod2+"$";
												
												string modseq = null;
												
												
												// classrnaresult skips the 3' test once the 5' test
												// matched this miRNA, so each read-miRNA pair is
												// classed as one type only.
												classrnaresult=0;
												if(option5T.Equals("yes"))
												{
													Match m55=Regex.Match(mirnaseq,re9,RegexOptions.IgnoreCase);
													if(m55.Success){
												
														modseq=m55.Groups[1].Value;
														classrnaresult=1;
												
														// The table counts a hit whenever -E is off, or when
														// the read is rarer than the mature read. This
														// condition guards the whole if/else below it.
														if(countofentry<mirnacount || !other.Equals("yes"))
														if (prime5trimming.ContainsKey(modseq))
														{
															prime5trimming[modseq]=prime5trimming[modseq]+countofentry;
														}
												
														else
														{
															prime5trimming[modseq]=countofentry;
														}
												
														// If the trimmed read is itself the read of another
														// mature miRNA, the pair is stored as a
														// miRNA-to-miRNA link.
														if(found_mature_in_aln.ContainsKey(header))
														{
													
													
															string re9557="(.*)\\t(.*)\\t(\\d*)";
												
												
															MatchCollection mn557=Regex.Matches(found_mature_in_aln[header].ToString(),re9557,RegexOptions.IgnoreCase);
															string newmirnaid=mn557[0].Groups[2].Value.Replace("\\s",string.Empty);
															string newmirnaseq=mn557[0].Groups[1].Value.Replace("\\s",string.Empty);
													
												
															miRNA2miRNA[mirnaid]=mirnaid+"\t"+mirnaseq+"\t"+mirnacount+"\t"+newmirnaid+"\t"+newmirnaseq+"\t"+modseq+"\t"+countofentry;
														}
												
											
														// With -E, hits whose read count is at or above the
														// mature count are dropped here. Without -E, both
														// branches record the same row.
														if(countofentry>=mirnacount)
														{
															if(other.Equals("yes"))
															{
													
															}
															else{
																modline=mirnaid+"\t"+mirnacount.ToString()+"\t"+header+"\t"+countofentry+"\t"+"5' trimming"+"\t"+modseq+"\t"+mirnaseq+"\t"+mirnaseq.Length.ToString()+"\t"+newmatturemod2+"\t"+newmatturemod2.Length.ToString();
												
																Console.Write("I");
																mature2modi[mirnaid]+=header+"\n";
												
																final_array_output.Add(modline);
																if(!countedreads.ContainsKey(header))
																{
													
																	total_modified_reads_with_5T+=countofentry;
													
																	countedreads[header]=1;
													
																}
												
															}
														}
											
														else
														{
												
															modline=mirnaid+"\t"+mirnacount.ToString()+"\t"+header+"\t"+countofentry+"\t"+ "5' trimming"+"\t"+modseq+"\t"+mirnaseq+"\t"+mirnaseq.Length.ToString()+"\t"+newmatturemod2+"\t"+newmatturemod2.Length.ToString();
											
															Console.Write("I");
															mature2modi[mirnaid]+=header+"\n" ;
															final_array_output.Add(modline);
															if(!countedreads.ContainsKey(header))
															{
												
																total_modified_reads_with_5T+=countofentry;
													
												
																countedreads[header]=1;
												
															}
														}
													}
												}
												if((option3T.Equals("yes"))&& classrnaresult!=1)
												{
													// 3' trimming: the mature sequence is the read plus
													// extra bases, which are captured. For example,
													// mature "TGAGGTAGTAG" and read "TGAGGTAG" give
													// "TAG".
													Match m555=Regex.Match(mirnaseq,"^"+newmatturemod2+"([ATGC]+)$",RegexOptions.IgnoreCase);
										
													if(m555.Success){
														classrnaresult=1;
														modseq=m555.Groups[1].Value;
													
														if(countofentry<mirnacount || !other.Equals("yes"))
														if (prime3trimming.ContainsKey(modseq))
														{
															prime3trimming[modseq]=prime3trimming[modseq]+countofentry;
													
														}
												
														else
														{
															prime3trimming[modseq]=countofentry;
													
														}
												
														if(found_mature_in_aln.ContainsKey(header))
														{
													
													
															string re9557="(.*)\\t(.*)\\t(\\d*)";
												
												
															MatchCollection mn557=Regex.Matches(found_mature_in_aln[header].ToString(),re9557,RegexOptions.IgnoreCase);
															string newmirnaid=mn557[0].Groups[2].Value.Replace("\\s",string.Empty);
															string newmirnaseq=mn557[0].Groups[1].Value.Replace("\\s",string.Empty);
													
															miRNA2miRNA[mirnaid]=mirnaid+"\t"+mirnaseq+"\t"+mirnacount+"\t"+newmirnaid+"\t"+newmirnaseq+"\t"+modseq+"\t"+countofentry;
													
														}
												
											
														if(countofentry>=mirnacount)
														{
															if(other.Equals("yes"))
															{
													
															}
															else{
																modline=mirnaid+"\t"+mirnacount.ToString()+"\t"+header+"\t"+countofentry+"\t"+"3' trimming"+"\t"+modseq+"\t"+mirnaseq+"\t"+mirnaseq.Length.ToString()+"\t"+newmatturemod2+"\t"+newmatturemod2.Length.ToString();
												 	
												 			
																mature2modi[mirnaid]+=header+"\n" ;
												
																final_array_output.Add(modline);
																Console.Write("I");
																if(!countedreads.ContainsKey(header))
																{
																	total_modified_reads_with_3T+=countofentry;
													
													
																	countedreads[header]=1;
													
																}
															}
														}
											
														else
														{
												
												
															modline=mirnaid+"\t"+mirnacount.ToString()+"\t"+header+"\t"+countofentry+"\t"+"3' trimming"+"\t"+modseq+"\t"+mirnaseq+"\t"+mirnaseq.Length.ToString()+"\t"+newmatturemod2+"\t"+newmatturemod2.Length.ToString();
											
															final_array_output.Add(modline);
											
															Console.Write("I");
															mature2modi[mirnaid]+=header+"\n" ;
															if(!countedreads.ContainsKey(header))
															{
												
												
																total_modified_reads_with_3T+=countofentry;
												
												
																countedreads[header]=1;
												
															}
														}
													}
									
												}
											
											}
										
										}
										
									}
									else
									{
									
										// Addition search, run only when some addition mode was
										// requested.
										if(optionA.Equals("yes"))
										{
										
											string re4= "(.*)\\t(.*)\\t(\\d*)";
											foreach(string maturereadid in found_mature_in_aln.Keys)
											{
												
												MatchCollection mn=Regex.Matches(found_mature_in_aln[maturereadid],re4);
												
												string mirnaid=mn[0].Groups[2].Value.Replace("\\s",string.Empty);
												string mirnaseq=mn[0].Groups[1].Value.Replace("\\s",string.Empty);
												int mirnacount=int.Parse(mn[0].Groups[3].Value);
										
												// Here the mature sequence is in the pattern and the
												// read is the subject. Read "ATGAGGTAG" against
												// mature "TGAGGTAG" gives "A", one base added at the
												// 5' end.
												string re9="^([ATGC]+)"+mirnaseq+"$";
												
												string modseq = null;
												classrnaresult=0;
												if(option5A.Equals("yes"))
												{
													Match m55=Regex.Match(newmatturemod2,re9,RegexOptions.IgnoreCase);
													if(m55.Success){
												
														modseq=m55.Groups[1].Value;
														classrnaresult=1;
												
														if(countofentry<mirnacount || !other.Equals("yes"))
														if (prime5addition.ContainsKey(modseq))
														{
															prime5addition[modseq]=prime5addition[modseq]+countofentry;
														}
												
														else
														{
															prime5addition[modseq]=countofentry;
														}
											
														if(countofentry>=mirnacount)
														{
															if(other.Equals("yes"))
															{
													
															}
															else{
																modline=mirnaid+"\t"+mirnacount.ToString()+"\t"+header+"\t"+countofentry+"\t"+"5' addition"+"\t"+modseq+"\t"+mirnaseq+"\t"+mirnaseq.Length.ToString()+"\t"+newmatturemod2+"\t"+newmatturemod2.Length.ToString();
												
												
																mature2modi[mirnaid]+=header+"\n";
																final_array_output.Add(modline);
												
																Console.Write("I");
																if(!countedreads.ContainsKey(header))
																{
													
																	total_modified_reads_with_5A+=countofentry;
												
																	countedreads[header]=1;
													
																}
															}
														}
											
														else
														{
												
															modline=mirnaid+"\t"+mirnacount.ToString()+"\t"+header+"\t"+countofentry+"\t"+"5' addition"+"\t"+modseq+"\t"+mirnaseq+"\t"+mirnaseq.Length.ToString()+"\t"+newmatturemod2+"\t"+newmatturemod2.Length.ToString();
												
															final_array_output.Add(modline);
											
															mature2modi[mirnaid]+=header+"\n" ;
															Console.Write("I");
															if(!countedreads.ContainsKey(header))
															{
												
																total_modified_reads_with_5A+=countofentry;
												
												
																countedreads[header]=1;
												
															}
														}
													}
												}
												if((option3A.Equals("yes"))&& classrnaresult!=1)
												{
													// 3' addition: the read must start with the whole
													// mature sequence, and the rest of it is captured.
													Match m555=Regex.Match(newmatturemod2,"^"+mirnaseq+"([ATGC]+)$",RegexOptions.IgnoreCase);
										
													if(m555.Success){
														classrnaresult=1;
													
														modseq=m555.Groups[1].Value;
													
														if(countofentry<mirnacount || !other.Equals("yes"))
														if (prime3addition.ContainsKey(modseq))
														{
															prime3addition[modseq]=prime3addition[modseq]+countofentry;
														
														}
													
														else
														{
															prime3addition[modseq]=countofentry;
														
														}
												
														if(countofentry>=mirnacount)
														{
															if(other.Equals("yes"))
															{
													
															}
															else{
																modline=mirnaid+"\t"+mirnacount.ToString()+"\t"+header+"\t"+countofentry+"\t"+"3' addition"+"\t"+modseq+"\t"+mirnaseq+"\t"+mirnaseq.Length.ToString()+"\t"+newmatturemod2+"\t"+newmatturemod2.Length.ToString();
												 	
												 			
												 	
																final_array_output.Add(modline);
																Console.Write("I");
																mature2modi[mirnaid]+=header+"\n" ;
																if(!countedreads.ContainsKey(header))
																{
													
																	total_modified_reads_with_3A+=countofentry;
												
																	countedreads[header]=1;
													
																}
															}
														}
											
														else
														{
												
															modline=mirnaid+"\t"+mirnacount.ToString()+"\t"+header+"\t"+countofentry+"\t"+"3' addition"+"\t"+modseq+"\t"+mirnaseq+"\t"+mirnaseq.Length.ToString()+"\t"+newmatturemod2+"\t"+newmatturemod2.Length.ToString();
												
															final_array_output.Add(modline);
															Console.Write("I");
															mature2modi[mirnaid]+=header+"\n" ;
															if(!countedreads.ContainsKey(header))
															{
												
																total_modified_reads_with_3A+=countofentry;
												
																countedreads[header]=1;
												
															}
														}
													}
									
												}
											
											}
											
										}
									}
								
								}
							
							}
							else {
								// A header without "_x" ends the scan, so reads after it are not
								// processed.
								Console.WriteLine("Error: Header of read with ID"+header+"is not in correct format\n");
								finalerror=1;
								break;
							}
						}
						
						// Reset for the next record; entrystarted now marks that a '>' has been
						// seen.
						newmatturemod1 = null;
						entrystarted = 1;

					} else {
						newmatturemod1 += prime.ToString();
					}
					
					
					
					
	} while(!sr_ngs.EndOfStream);
	
	sr_ngs.Close();
	sr_ngs.Dispose();		
			
		
}
		/// <summary>
		/// Writes session1.mod, a text file of sections each ended by an "=" line, and
		/// Detailed_result.tsv, which gets only the final_array_output rows. The sections carry no
		/// labels, so their order is the format: summary strings, length histogram, percentages,
		/// per-type shares, per-miRNA counts, detail tables, rows, the four prime tables, totals
		/// with options, miRNA links and scored tab5data rows.
		/// </summary>
		private void sessionfile()
			{
			 string tvr=output_folder+"/session1.mod";
				    
				    StreamWriter sr5=new StreamWriter(output_folder+"/Detailed_result.tsv");
				    string sessiontext="";
				    
				    // The sixteen summary strings joined by '#' in a fixed order, which differs
				    // from their field numbering.
				    sessiontext=(l50+'#'+l6+'#'+l7+'#'+l8+'#'+l29+'#'+l31+'#'+l33+'#'+l43+'#'+l39+'#'+l35+'#'+l37+'#'+l41+'#'+l38+'#'+l34+'#'+l36+'#'+l40+'#'+"\n=\n");
				TextWriter tw = File.CreateText(tvr);
				
				try {
					tw.Write(sessiontext);
					
					foreach(int modlength in length_of_mod.Keys)
					{
						sessiontext=modlength.ToString()+'#'+length_of_mod[modlength].ToString()+'\n';
						
						tw.Write(sessiontext);
					}
					
					// The two percentages, then the total modified and total sample reads,
					// tab-separated.
					sessiontext="="+"\n"+perTother.ToString()+'\t'+perTM.ToString()+'\t'+total_modified.ToString()+'\t'+total_reads_in_sample.ToString()+"\n=\n";
					
					tw.Write(sessiontext);
					string gar="";
					gar=a5+"\t"+a3+"\t"+t5+"\t"+t3+"\n=\n";
					tw.Write(gar);
					
					foreach(string mirnaid in maturecount.Keys)
					{
						
						// modicount always has a key for each key of maturecount, because both are
						// set in the same createhashes loop.
						int y1=int.Parse(modicount[mirnaid].ToString());
						int y2=int.Parse(maturecount[mirnaid].ToString());
						
						string tvr1=mirnaid+'\t'+y2+'\t'+y1+'\n';
						tw.Write(tvr1);

					}

					sessiontext="=\n";

					tw.Write(sessiontext);

					foreach(string mirnaid in mature_details1.Keys)
					{

						
						string dates=mirnaid+'#'+mature_details1[mirnaid].ToString()+"\n";

						tw.Write(dates);
					}

					sessiontext="=\n";

					tw.Write(sessiontext);

					foreach(string mirnaid in mature2modi.Keys)
					{

						// Newlines are turned into tabs so that each record stays on one line.
						string bs2=mature2modi[mirnaid].ToString().Replace('\n','\t');
						
						string dates=mirnaid+'#'+bs2+'\n';

						tw.Write(dates);
					}

					sessiontext="=\n";

					tw.Write(sessiontext);

					foreach(string readid in modified_details1.Keys)
					{

						tw.Write(readid+'#'+modified_details1[readid].ToString()+'\n');
					}

					sessiontext="=\n";

					

					tw.Write(sessiontext);


					foreach(string mirnaid in mature_details.Keys)
					{
						string tempname=mature_details[mirnaid].ToString().Replace('\n','\t');
						
						string dates=mirnaid+'#'+(tempname)+'\n';
						tw.Write(dates);
					}

					sessiontext="=\n";

					tw.Write(sessiontext);

					foreach(string mirnaread in modified_details.Keys)
					{

						tw.Write(mirnaread+'#'+modified_details[mirnaread].ToString().Replace('\n','\t')+'\n');
					}

					sessiontext="=\n";

					tw.Write(sessiontext);

						// Rows go to both files, and Detailed_result.tsv gets no header line.
						foreach(string line in final_array_output)
					{

						
						sessiontext=line+'\n';
						tw.Write(sessiontext);

						
						sr5.Write(sessiontext);
					}

						sessiontext="=\n";

					tw.Write(sessiontext);

					
// The prime tables are written in the order 3' addition, 5' addition, 5' trimming, 3' trimming,
// which differs from frequency_table's order.
foreach(string modseq in prime3addition.Keys)
{
	
		string tempstr=modseq+'#'+prime3addition[modseq].ToString()+"\n";
		tw.Write(tempstr);
		
}

 sessiontext="=\n";

					tw.Write(sessiontext);
					
foreach(string modseq in prime5addition.Keys)
{
	
		string tempstr=modseq+'#'+prime5addition[modseq].ToString()+"\n";
		tw.Write(tempstr);
		
}
sessiontext="=\n";

					tw.Write(sessiontext);

foreach(string modseq in prime5trimming.Keys)
{
	
		string tempstr=modseq+'#'+prime5trimming[modseq].ToString()+"\n";
		tw.Write(tempstr);
		
}
sessiontext="=\n";

					tw.Write(sessiontext);
					
foreach(string modseq in prime3trimming.Keys)
{
	
		string tempstr=modseq+'#'+prime3trimming[modseq].ToString()+"\n";
		tw.Write(tempstr);
		
}
sessiontext="=\n";

					tw.Write(sessiontext);


					// Totals are written as 3'A, 5'A, 5'T, 3'T, followed by the option strings.
					sessiontext=total_modified_reads_with_3A+"\t"+total_modified_reads_with_5A+"\t"+total_modified_reads_with_5T+"\t"+total_modified_reads_with_3T+"\t"+option3+'\t'+optionA+"\t"+option5+"\t"+optionT;
					tw.Write(sessiontext);
sessiontext="\n=\n";

					tw.Write(sessiontext);
//Four Stepper Hashes
foreach(string mirnaid in miRNA2miRNA.Keys)
{
	
		string tempstr=mirnaid+'#'+miRNA2miRNA[mirnaid].ToString()+"\n";
		tw.Write(tempstr);
		
}
sessiontext="=\n";

					tw.Write(sessiontext);
					

// <<----------------- THREE STEP ------------------>>
foreach(string line in tab5data)
				{
					
					
					
					char[] delimiterChars =	{	'\t' };
					
					string[] arr = line.Split(delimiterChars);
					
					
					string newid=arr[0].ToString();
					int numOfseqs = int.Parse(arr[2]);
					int pquantityer =Convert.ToInt32(datagrid7[newid]);
								
					// The score is recomputed from the same inputs createhashes used, as
					// (resultMan - mean) / sd. For example, 320 with a mean of 200 and an sd of 60
					// gives 2.
					int resultMan = numOfseqs*pquantityer;
					
					double degffa2=(resultMan-mean)/sd;
					
					arr[7]=degffa2.ToString();
					
					// The eighth field now holds the score, and the row is written '#'-joined.
					sessiontext=string.Join('#'.ToString(),arr)+"\n";
					tw.Write(sessiontext);
				}

					
sessiontext="=\n";

					tw.Write(sessiontext);
					tw.Close();
				
				sr5.Close();
				}
				finally {
					if (tw != null) tw.Dispose();
				}
	
 }
	
	}	
}
