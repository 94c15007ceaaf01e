/*
 * Keeps an ordered list of function names and nested groups, and registers named groups in a
 * shared static table so they can be found by name. Adding a group as an item sets that child's
 * parent to this group. SetLib creates a library that isn't registered yet, appends it to the
 * group registered as "Libs", and makes it the calculator's current library. Indexing, counting
 * and enumeration all go to the same list.
 */
using System;
using System.Collections;
namespace SmartSciCalc
{
	/// <summary>
	/// Clase para valores internos de funciones
	/// </summary>
	public class GrupoFunciones : EntradaStack, IEvaluable
	{
        /// <summary>
        /// Holds function name strings and child GrupoFunciones in insertion order; the position
        /// returned by Add is the index used by RemoveAt and the indexer.
        /// </summary>
        public ArrayList lista = new ArrayList();
		public GrupoFunciones()
		{
			label="Lib";
            parent = null;
		}

	    public override string ToString()
		{
			// RemoveFunction compares items by this name, case-insensitively, to match groups as
			// well as strings.
			return nombreGrupo;
		}

        public static string[] funcionesBack = { "Back" };

        public GrupoFunciones(string nombre, string[] fun)
        {
            nombreGrupo = nombre;
            SetFunciones(fun);
            label = "Lib";
            parent = null;
            // A name that is already registered keeps its first instance, so a later group with
            // the same name stays out of the table.
            if (!allGrupos.Contains(nombre))
            {
                allGrupos.Add(nombre, this);
            }
        }

        public GrupoFunciones(string nombre)
        {
            if (nombre == "")
            {
                FormCalc.Error(ErrorCalc.ErrorCalcInternal);
            }
            nombreGrupo = nombre;
            parent = null;
            label = "Lib";
            // Hashtable.Add throws ArgumentException when the name is already registered, unlike
            // the guarded constructor above.
            allGrupos.Add(nombre, this);
        }
        /// <summary>
        /// Empty or null clears the current library; otherwise the library is looked up, created if
        /// missing, and stored in FormCalc.currentLibrary.
        /// </summary>
        public static GrupoFunciones SetLib(string nombreLib)
        {

            if (nombreLib == null || nombreLib == "")
            {
                FormCalc.currentLibrary = null;
                return null;
            }
            // The Hashtable indexer returns null for a missing key, which marks a library that has
            // to be created.
            if (allGrupos[nombreLib] == null)
            {
                GrupoFunciones lib = new GrupoFunciones(nombreLib, null);
                // This needs "Libs" to be registered already; the new library also gets "Libs" as
                // its parent through Add.
                GetLibs().Add(lib);
            }
            FormCalc.currentLibrary = (GrupoFunciones)allGrupos[nombreLib];
            return FormCalc.currentLibrary;
        }

		// Añade al grupo las funciones del array.
		public void SetFunciones(string[] fun)
		{
			if( fun!=null )
			{
				foreach(string s in fun)
				{
					this.Add(s);
				}
			}
		}

        public static GrupoFunciones GetLibs()
        {
            return (GrupoFunciones)allGrupos["Libs"];
        }

		public bool OnEnter(FormCalc form)
		{
			form.grupoFunciones=(GrupoFunciones)form.functionObject;
			form.GotoGrupo(form.numFuncion);
			return true;
		}
        public System.Collections.IEnumerator GetEnumerator()
        {
            return lista.GetEnumerator();
        }

        public void RemoveFunction(string s)
        {
            // Only the first case-insensitive match is removed, a name or a library; the loop
            // breaks at once because changing the ArrayList during enumeration would make the
            // enumerator throw.
            foreach (object item in this)
            {
                if (item.ToString().ToUpper() == s.ToUpper())
                {
                    lista.Remove(item);
                    break;
                }
            }
        }

        public void Clear()
        {
            lista.Clear();
        }
        public void RemoveAt(int idx)
        {
            lista.RemoveAt(idx);
        }

        public Object this[int idx]
        {
            get
            {
                return lista[idx];
            }
            set
            {
                lista[idx] = value;
            }
        }

        public int Add(object valor)
        {
            if(valor==null)
                FormCalc.Error(ErrorCalc.ErrorCalcInternal);
            if(valor is GrupoFunciones)
            {
                ((GrupoFunciones)valor).parent=this;
            }
            // Returns the index from ArrayList.Add, which is the previous count, so adding to an
            // empty group returns 0.
            return lista.Add(valor);
	    }

        public void AddBack()
        {
            Add(new GrupoFunciones("", funcionesBack));
        }

        public int Count
        {
            get
            {
                return lista.Count;
            }
        }

        public static Hashtable allGrupos = new Hashtable();

        protected string nombreGrupo;
        public GrupoFunciones parent;

        public GrupoFunciones GetGrupo(string s)
        {
            return (GrupoFunciones)allGrupos[s];
        }
        public bool CompatibleModo(bool modoExpresion)
        {
            // The mode flag is ignored: a group is compatible only when it holds at least one
            // item.
            return (Count > 0);
        }
        public Object Get(int idx)
        {
            return this[idx];
        }
        public int GetLength()
        {
            return Count;
        }        
	}
}
