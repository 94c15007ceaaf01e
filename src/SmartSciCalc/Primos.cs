using System;
using System.Collections;

namespace SmartSciCalc
{
	/// <summary>
	/// Prime numbers below 10000, prime factors and fractions.
	/// </summary>
	public class Primos
	{
		public const int MAXPRIMO = 10000;
		public const int MAXDENOMINADOR = 100000;
		public static int[] listaPrimos = CreaPrimos();

		static int[] CreaPrimos()
		{
			bool[] compuesto = new bool[MAXPRIMO];
			ArrayList l = new ArrayList();
			for ( int i = 2; i < MAXPRIMO; i++ )
			{
				if ( compuesto[i] ) continue;
				l.Add(i);
				for ( int j = i*i; j < MAXPRIMO; j += i )
					compuesto[j] = true;
			}
			return (int[])l.ToArray(typeof(int));
		}

		/// <summary>
		/// The prime factors of n in ascending order, 12 gives 2 2 3; editado tells whether n had
		/// more than one factor.
		/// </summary>
		public static ArrayList Factorizar(int n, ref bool editado)
		{
			ArrayList factores = new ArrayList();
			int resto = Math.Abs(n);
			for ( int p = 2; (long)p*p <= resto; p++ )
			{
				while ( resto % p == 0 )
				{
					factores.Add(p);
					resto /= p;
				}
			}
			if ( resto > 1 || factores.Count == 0 )
				factores.Add(resto);
			editado = factores.Count > 1;
			return factores;
		}

		/// <summary>
		/// Finds the fraction n/d nearest to v by continued fractions, with d below
		/// MAXDENOMINADOR; false when no such fraction equals v to double precision.
		/// </summary>
		public static bool FraccionSimplificada(double v, ref double n, ref double d)
		{
			if ( double.IsNaN(v) || double.IsInfinity(v) || Math.Abs(v) >= int.MaxValue )
				return false;
			double objetivo = Math.Abs(v);
			double n0 = 1, d0 = 0, n1 = Math.Floor(objetivo), d1 = 1;
			double resto = objetivo - n1;
			while ( Math.Abs(n1/d1 - objetivo) > 1e-12*Math.Max(1,objetivo) )
			{
				if ( resto < 1e-15 )
					return false;
				double x = 1/resto;
				double a = Math.Floor(x);
				resto = x - a;
				double n2 = a*n1 + n0, d2 = a*d1 + d0;
				if ( d2 >= MAXDENOMINADOR )
					return false;
				n0 = n1; d0 = d1; n1 = n2; d1 = d2;
			}
			n = v < 0 ? -n1 : n1;
			d = d1;
			return true;
		}
	}
}
