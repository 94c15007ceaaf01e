/*
 * Keeps a linear undo/redo history of calculator stack snapshots, named constants and units that
 * push entries onto a form's stack, and a process-wide registry of unit categories. Undo only
 * stores the lists that FormCalc.SaveUndo returns and hands them back to RestoreUndo, swapping the
 * present stack into the node each time it moves. Every unit belongs to one category and is listed
 * in a global table under its long name. Each unit converts through a factor that gives the value
 * of one unit in its category's base unit. The static constructor of CategoriaConversion fills ten
 * built-in categories before any of its static members runs, so AppendConversions always adds to
 * them, and Constant finds its unit through the same table.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace SmartSciCalc {
	/// <summary>
	/// A node of the history; nodes are made only through Push, so the chain grows only at current.
	/// </summary>
	public class Undo {
		/// <summary>
		/// prev is null only on the first node ever made, which is the floor; next is null on the
		/// newest node.
		/// </summary>
		Undo next, prev;
		/// <summary>
		/// Whatever list SaveUndo returned; it is handed back to RestoreUndo as is and is not
		/// copied here.
		/// </summary>
		ArrayList stack;

		/// <summary>
		/// The history is one process-wide chain shared by every form; current is the last action
		/// that is applied. A node holds the stack before its action while the action is applied,
		/// and the stack after it once it is undone.
		/// </summary>
		static Undo current = null;

		/// <summary>
		/// Snapshots the form before linking, so the node records the stack as it stands when Push
		/// is called.
		/// </summary>
		private Undo (FormCalc form) {
			stack = form.SaveUndo();
			prev = current;
			next = null;
			// Linking after current replaces current's next, so a push after one or more undos
			// drops the undone nodes and Redo can no longer reach them.
			if(current != null) current.next = this;
			current = this;
		}

		public static void Push(FormCalc form) {
			// The first push also lays the floor that Pop never moves past.
			if(current == null) new Undo(form);
			// Example: on the first action two nodes are made with the same snapshot, CanUndo
			// becomes true, and one Pop restores that snapshot and lands on the floor.
			new Undo(form);
		}

		public static void Pop(FormCalc form) {
			// Does nothing on the floor node or before any push.
			if(CanUndo()) {
				// Restores the stack before current's action, keeps the one after it for Redo,
				// then steps back; Redo does the reverse.
				ArrayList despues = form.SaveUndo();
				form.RestoreUndo(current.stack);
				current.stack = despues;
				current = current.prev;
			}
		}

		public static void Redo(FormCalc form) {
			if(CanRedo()) {
				// Steps forward first, since the node ahead holds the stack after its action, left
				// there by the Pop that undid it.
				current = current.next;
				ArrayList antes = form.SaveUndo();
				form.RestoreUndo(current.stack);
				// Storing the present stack puts the node back to holding the stack before its
				// action, so Pop can undo it again.
				current.stack = antes;
			}
		}

		public static bool CanUndo() {
			// False before the first push and on the floor node, whose prev is null.
			return current!=null && current.prev!=null;
		}

		public static bool CanRedo() {
			// True only after a Pop with no Push since, because each Push becomes the newest node
			// and clears the way ahead.
			return current!=null && current.next!=null;
		}
	}

	/// <summary>
	/// A named value with optional unit text that the form pushes onto its stack when the constant
	/// is entered.
	/// </summary>
	public class Constant : IEvaluable {
		public string name; /// //nombre de la constante
		public string desc; /// //descripcion
		/// <summary>
		/// Must hold a unit's long name for GetConversion to find it; otherwise the text only
		/// appears in the label.
		/// </summary>
		public string units;	/// //unidads, si en nulo sera adimensional
		public EntradaStack valor; /// //valor
		
		public override string ToString() {
			return name + ":" + desc;
		}

		public Constant(string n, EntradaStack v, string d, string u) {
			name = n;
			valor = v;
			desc = d;
			units = u;
		}
		
		/// <summary>
		/// Pushes the value, tagged with a unit when units names a registered conversion, labels
		/// the new entry and redraws the form; it always reports true.
		/// </summary>
		public bool OnEnter(FormCalc form) {
			EntradaStack aux = valor;
			string unidad = "";
			// With units null the label ends up as "name:desc", since Trim removes the trailing
			// space.
			if (units!=null) {
				unidad = units;
				Conversion c = CategoriaConversion.GetConversion(units);
				// When the text matches no registered long name, the plain value is pushed, yet
				// the unit text still goes into the label.
				if (c != null) {
					aux = new EntradaUnidad((double)valor,c);
				}
			}
			// The description and unit are joined with a space, e.g. desc "x" and units "m" give
			// the label "name:x m".
			form.pushStack(aux).SetLabel((name + ":" + desc + " " + unidad).Trim());
			form.Refresh();
			return true;
		}
	}

	/// <summary>
	/// A unit within one category that converts through factor, the value of one unit in the
	/// category's base unit.
	/// </summary>
	public class Conversion : IEvaluable {
		public string nombre;	/// //Nombre que se usara para escribir la unidad
		public string nombreCorto;	/// //Nombre como aparecera en el stack y en los editores
		/// <summary>
		/// Not always an SI unit: in the built-in tables the unit with factor 1 is the base, e.g.
		/// liters for Volume and g/cm^3 for Density.
		/// </summary>
		public double factor;	/// //Factor de la unidad en terminos de las unidades sistema(Si)
		public CategoriaConversion categoria; /// // La categoria a la que pertenece
		
		public override string ToString() {
			return nombre;
		}

		/// <summary>
		/// Uses the long name as the short one too.
		/// </summary>
		public Conversion(string n, double v) {
			nombre = n;
			factor = v;
			nombreCorto = n;
		}
		
		public Conversion(string n, string c, double v) {
			nombre = n;
			factor = v;
			nombreCorto = c;
		}
		
		/// <summary>Convierte la unidad a unidades del sistema</summary>
		public double Normal(double v) {
			// Example: feet have factor 0.3048, so Normal(10) gives 3.048 meters.
			return v*factor;
		}
		
		/// <summary>Convierte un valor del sistema a esta unidad</summary>
		public double Convert(double v) {
			// Inverse of Normal: for feet, Convert(3.048) gives 10. Going between two units of one
			// category takes Normal on one and Convert on the other, e.g. 2 km to feet is 2000 /
			// 0.3048, about 6561.7.
			return v/factor;
		}
		
		/// <summary>Comprueba si esta unidad es convertible con cconv</summary>
		public bool Compatible(Conversion c) {
			// Compares category references, so two units not yet added through AddConv, both with
			// null categoria, also count as compatible; a null argument throws.
			return c.categoria==categoria;
		}
		
		/// <summary>
		/// Pushes one of this unit expressed in the base unit, e.g. kilometers push 1000 tagged
		/// with this conversion.
		/// </summary>
		public bool OnEnter(FormCalc form) {
			form.pushStack(new EntradaUnidad(Normal(1),this));
			form.Refresh();
			return true;
		}
	}

	/// <summary>
	/// A named group of units; instances register themselves in the static tables, and the built-in
	/// ones are created in the static constructor.
	/// </summary>
	public class CategoriaConversion : GrupoFunciones {
		/// <summary>
		/// Maps a category name to its index in categorias; names match exactly, case included,
		/// e.g. the built-in thermal category is keyed "thermal".
		/// </summary>
		public static Hashtable categoriasHash = new Hashtable();
		/// <summary>
		/// Categories in creation order: built-ins first, then any made by AppendConversions.
		/// </summary>
		public static ArrayList categorias = new ArrayList();
		/// <summary>
		/// Every registered unit across all categories, keyed by long name; short names are not
		/// keys, so two units may share one, as sthenes and kilonewtons do with "kN".
		/// </summary>
		public static Hashtable all = new Hashtable();

		//declarar categorias.
		public static CategoriaConversion catArea, catDensidad, catThermal, catForce, 
			catLenght, catMass, catPower, catPressure, catSpeed, catVolumne;
 
		/// <summary>
		/// Adds all given units before appending the category to categorias, so if one fails, the
		/// units added earlier stay in all but the category gets no index. A duplicate category
		/// name makes categoriasHash.Add throw.
		/// </summary>
		public CategoriaConversion(string n, Conversion[] c) {
			nombreGrupo = n;
			allGrupos.Add(n,this);
			if (c!=null) 
				foreach (Conversion conv in c) AddConv(this, conv);
			int idx = categorias.Add(this);
			categoriasHash.Add(n, idx);
		}
		
		//Adiciona la converison a la categoria pasada
		public static void AddConv(CategoriaConversion cat, Conversion c){
			// Sets the unit's category first, then registers it; a long name already in all makes
			// Hashtable.Add throw, and the unit is then not added to the category.
			c.categoria = cat;
			all.Add(c.nombre,c);
			cat.Add(c);
		}

		public static Conversion GetConversion(string n) {
			// Returns null for an unknown name, since the Hashtable indexer yields null for a
			// missing key.
			return (Conversion)all[n];
		}
		
		/// <summary>
		/// On success sets idx to the category's position in categorias; on a miss returns null and
		/// leaves idx as it was.
		/// </summary>
		public static CategoriaConversion GetCategoria(string n, ref int idx) {
			if (categoriasHash.Contains(n)) {
				idx = (int)categoriasHash[n];
				return (CategoriaConversion)categorias[idx];
			} else return null;
		}
	
		/// <summary>
		/// Adds units read from an XML file to existing categories or to new ones named in the
		/// file; a missing file is skipped without any message.
		/// </summary>
		public static void AppendConversions(string archivoXml){
			try {
				if (File.Exists(archivoXml)) {
					//Declaraciones
					XmlDocument miXml = new XmlDocument();
					// With no resolver, no external resources named in the file are fetched while
					// loading.
					miXml.XmlResolver = null;
					miXml.Load(archivoXml);
					// The second top-level node is taken as the root, so the file needs one node
					// before it, such as the XML declaration.
					XmlNode nodoRaiz= miXml.ChildNodes.Item(1);
					CategoriaConversion cat;
					string catName;
					string miNombre;
					string miNombre2;
					double miValor;
					int idx;
					// Every child of the root must carry cat, name, short and units attributes; a
					// child without them, a comment node included, throws and ends the loop.
					foreach (XmlNode miNodo in nodoRaiz){
						catName = miNodo.Attributes["cat"].Value;
						miNombre = miNodo.Attributes["name"].Value;
						miNombre2 = miNodo.Attributes["short"].Value;
						// The factor is written with a '.' decimal point, whatever the machine's
						// regional settings.
						miValor = double.Parse(miNodo.Attributes["units"].Value, System.Globalization.CultureInfo.InvariantCulture);
						// Units go into the named category, which is created empty the first time
						// its name appears; e.g. cat="Length" joins the built-in Length group.
						if (categoriasHash.ContainsKey(catName)) {
							idx = (int)categoriasHash[catName];
							cat = (CategoriaConversion)categorias[idx];
						} else {
							cat = new CategoriaConversion(catName, null);
						}
						// The units attribute is the factor, so units="0.3048" makes one unit
						// worth 0.3048 of the category's base.
						AddConv(cat, new Conversion(miNombre,miNombre2,miValor));
					}
				}
			}
			catch(Exception){
				MessageBox.Show("Units.xml error","loading");
				return;
			}
		}
		
		#region Conversiones
		/// <summary>
		/// Runs before the first use of any static member or instance, so the built-in categories
		/// exist before AppendConversions or GetConversion. Each list has at least one unit with
		/// factor 1, which serves as the base, and every other factor is that unit's value in the
		/// base.
		/// </summary>
		static CategoriaConversion() {
			#region catArea
			// Category names are the keys of categoriasHash and must be unique.
			string gAreaDesc = "Area";
			// Base: square meters.
			CategoriaConversion.catArea = new CategoriaConversion(gAreaDesc, 
				new Conversion[] { 
				new Conversion("acres", "acres", 4046.8564224),
				new Conversion("ares" , "ares" , 100),
				new Conversion("circular inches", "cir. in", 0.000506707479),
				new Conversion("hectares", "ha", 10000),
				new Conversion("hides", "hides", 485000),
				new Conversion("roods", "roods", 1011.7141056),
				new Conversion("square centimeters", "cm^2", 0.0001),
				new Conversion("square feet (UK & US)", "ft^2", 0.09290304),
				new Conversion("square inches", "in^2", 0.00064516),
				new Conversion("square kilometers", "km^2", 1000000),
				new Conversion("square miles", "mi^2", 2589988.110336),
				new Conversion("square millimeters", "mm^2", 0.000001),
				new Conversion("squares (of timber)", "squares", 9.290304),
				new Conversion("square rods (or poles)", "rod^2", 25.29285264),
				new Conversion("square yards", "yd^2", 0.83612736),
				new Conversion("townships", "townships", 93239571.972),
				new Conversion("square meters", "m^2",1)
				});
			#endregion

			#region catDensidad
			string gDensidad = "Density";
			// Base: g/cm^3, so kg/l and tonnes per cubic meter also have factor 1 and g/l has
			// 0.001.
			CategoriaConversion.catDensidad = new CategoriaConversion(gDensidad, 
				new Conversion[] { 
				new Conversion("grains/gallon (UK)", "gr/gal (UK)", 0.0000142539483436912),
				new Conversion("grains/gallon\t(US)", "gr/gal (US)", 0.0000171180115717758),
				new Conversion("grams/cubic centimeters", "g/cm^3", 1),
				new Conversion("grams/liter", "g/l", 0.001),
				new Conversion("grams/milliliters", "g/ml", 1),
				new Conversion("kilograms/liter", "kg/l", 1),
				new Conversion("megagrams/cubic meter", "Mg/m^3", 1),
				new Conversion("milligrams/milliliter", "mg/ml", 0.001),
				new Conversion("milligrams/liter", "mg/l", 0.000001),
				new Conversion("ounces/cubic inch", "oz/in^3", 1.729994044),
				new Conversion("ounces/gallon (UK)", "oz/gal (UK)", 0.006236023),
				new Conversion("ounces/gallon (US)", "oz/gal (US)", 0.007489152),
				new Conversion("pounds/cubic inch", "lb/in^3", 27.679904),
				new Conversion("pounds/cubic foot", "lb/ft^3", 0.016018463),
				new Conversion("pounds/gallon (UK)", "lb/gal (UK)", 0.099776373),
				new Conversion("pounds/gallon (US)", "lb/gal (US)", 0.119826427),
				new Conversion("slugs/cubic foot", "slugs/ft^3", 0.51531788206),
				new Conversion("tonnes/cubic meter", "ton/m^3", 1),
				new Conversion("tons (UK)/cubic yard", "ton/yd^3 (UK)", 1.328939184),
				new Conversion("tons (US)/cubic yard", "ton/yd^3 (US)", 1.186552843)
				});
			#endregion

			#region catThermal
			// Lower case, unlike the other built-in names, and lookups must match it exactly.
			string gThDesc = "thermal";
			// Base: joules; newton meters and watt seconds also have factor 1.
			CategoriaConversion.catThermal = new CategoriaConversion(gThDesc,
				new Conversion[] { 					
				new Conversion("Btu (IT)", 1055.05585257348),
				new Conversion("Btu (th)", 1054.35),
				new Conversion("Btu (mean)", 1055.87),
				new Conversion("cal (IT)", 4.1868),
				new Conversion("cal (th)", 4.184),
				new Conversion("cal (mean)", 4.19002),
				new Conversion("cal (15C)", 4.1858),
				new Conversion("cal (20C)", 4.1819),
				new Conversion("cal (food)", 4186),
				new Conversion("centigrade heat units", "C.H.U", 1900.4),
				new Conversion("electron volts {eV}", "EV", 0.000000000000000000160219),
				new Conversion("ergs", 0.0000001),
				new Conversion("foot pound-force", "ft*lbf", 1.3558179483314003),
				new Conversion("foot poundals", "ft*pdl", 0.04214),
				new Conversion("gigajoules", "GJ", 1000000000),
				new Conversion("horsepower hours", "Hp*h", 2684520),
				new Conversion("inch pound-force", "in*lbf", 0.11298482902761668),
				new Conversion("kilocalories (IT)", "kcal (IT)", 4186.8),
				new Conversion("kilocalories (th)", "kcal (th)", 4184),
				new Conversion("kilogram-force meters", "kgf*m", 9.80665),
				new Conversion("kilojoules", "kJ", 1000),
				new Conversion("kilowatt hours", "kWh", 3600000),
				new Conversion("megajoules", "MJ", 1000000),
				new Conversion("newton meters", "Nm", 1),
				new Conversion("therms", "therms", 105505585.257348),
				new Conversion("watt seconds", "Ws", 1),
				new Conversion("watt hours", "Wh", 3600),
				new Conversion("Joules", "J", 1)
				
				});
			#endregion

			#region catForce
			string gForceDesc = "Force";
			// Base: newtons.
			CategoriaConversion.catForce = new CategoriaConversion(gForceDesc,
				new Conversion[] { 
				new Conversion("dynes", 0.00001),
				new Conversion("kilograms force", "kgf", 9.80665),
				new Conversion("kilonewtons", "kN", 1000),
				new Conversion("kips", 4448.222),
				new Conversion("meganewtons", "MN", 1000000),
				new Conversion("pounds force", "lbf", 4.4482216152605),
				new Conversion("poundals", "pdl", 0.138255),
				new Conversion("sthenes", "kN", 1000),
				new Conversion("tonnes force", "tonf", 9806.65),
				new Conversion("tons force (UK)", "tonf (UK)", 9964.01641818352),
				new Conversion("tons force (US)", "tonf (US)", 8896.443230521),
				new Conversion("Newton", "N",1)
				});
			#endregion

			#region catLenght
			string gLenghtDesc = "Length";
			// Base: meters.
			CategoriaConversion.catLenght = new CategoriaConversion(gLenghtDesc,
				new Conversion[] { 
				new Conversion("angstroms", "Å", 0.0000000001),
				new Conversion("astronomical units", "AU", 149598550000),
				new Conversion("barleycorns", 0.008467),
				new Conversion("cables", 182.88),
				new Conversion("centimeters", "cm", 0.01),
				new Conversion("chains", 20.116840233680467),
				new Conversion("decimeters", 0.1),
				new Conversion("ells (UK)", 0.875),
				new Conversion("ems (pica)", 0.0042333),
				new Conversion("fathoms", 1.8288),
				new Conversion("feet (UK and US)", "ft", 0.3048),
				new Conversion("feet (US survey)", "ft (US survey)", 0.3048006096012192),
				new Conversion("furlongs", 201.168),
				new Conversion("hands", 0.1016),
				new Conversion("hectometers", "hm", 100),
				new Conversion("inches", "in", 0.0254),
				new Conversion("kilometers", "km", 1000),
				new Conversion("light years", "light yr", 9460528405000000),
				new Conversion("micrometers", "microm", 0.000001),
				new Conversion("mil", 0.0000254),
				new Conversion("miles (UK and US)", "mi", 1609.344),
				new Conversion("miles (nautical, international)", "nm", 1852),
				new Conversion("miles (nautical, UK)", "nm (UK)", 1853.184),
				new Conversion("millimeters", "mm", 0.001),
				new Conversion("nanometers", "nanom", 0.000000001),
				new Conversion("parsecs", 30856776000000000),
				new Conversion("picometers", "picom", 0.000000000001),
				new Conversion("yards", "yd", 0.9144),
				new Conversion("meter", "m",1)
				});
			#endregion

			#region catMass
			string gMassDesc = "Mass";
			// Base: kilograms; grams are 0.001.
			CategoriaConversion.catMass = new CategoriaConversion(gMassDesc,
				new Conversion[] { 
				new Conversion("Earth masses", 5.98e+24),
				new Conversion("grains", 0.00006479891),
				new Conversion("grams", "g", 0.001),
				new Conversion("hundredweights", 50.80234544),
				new Conversion("ounces", "oz", 0.028349523125),
				new Conversion("ounces (troy)", 0.0311034768),
				new Conversion("pounds", "lb", 0.45359237),
				new Conversion("pounds (troy)", 0.3732417216),
				new Conversion("Solar masses", 1.989e+30),
				new Conversion("slugs (g-pounds)", 14.593903),
				new Conversion("stones", 6.35029318),
				new Conversion("ton (UK)", 1016.0469088),
				new Conversion("ton (US)", 907.18474),
				new Conversion("ton", 1000),
				new Conversion("carats", 0.0002),
				new Conversion("cental", 45.359237),
				new Conversion("Kilogram", "kg",1)
				});
			#endregion

			#region catPower
			string gPowerDesc = "Power";
			// Base: joules per second, the only entry with factor 1, as no plain watt unit is
			// listed.
			CategoriaConversion.catPower = new CategoriaConversion(gPowerDesc,
				new Conversion[] { 
				new Conversion("Btu/hour", 0.293071),
				new Conversion("Btu/minute", 17.584267),
				new Conversion("Btu/second", 1055.056),
				new Conversion("cal(th)/h", 0.001162222222222222),
				new Conversion("cal(th)/min", 0.06973333333333333),
				new Conversion("cal(th)/s", 4.184),
				new Conversion("foot pounds-force/minute", "ft*lbf/min", 0.022597),
				new Conversion("foot pounds-force/second", "ft*lbf/s", 1.35582),
				new Conversion("gigawatts", "GW", 1e+9),
				new Conversion("horsepowers (electric)", "hp (electric)", 746),
				new Conversion("horsepowers (international)", "hp (int)", 745.6998715822702),
				new Conversion("horsepowers (water)", "hp (water)", 746.043),
				new Conversion("horsepowers (metric)", "hp", 735.4988),
				new Conversion("joules/hour", "J/h", 0.0002777777777777778),
				new Conversion("joules/minute", "J/min", 0.016666666666666666),
				new Conversion("joules/second", "J/s", 1),
				new Conversion("kilocalories(th)/hour", "kcal/h", 1.1622222222222223),
				new Conversion("kilocalories(th)/minute", "kcal/min", 69.73333333333333),
				new Conversion("kilogram-force meters/hour", "kgf*m/h", 0.002724),
				new Conversion("kilogram-force meters/minute", "kgf*m/min", 0.163444),
				new Conversion("kilowatts", "kW", 1000),
				new Conversion("megawatts", "MW", 1000000)
				});
			#endregion

			#region catPressure
			string gPressureDesc = "Pressure";
			// Base: pascals; e.g. psi is 6894.757 Pa.
			CategoriaConversion.catPressure = new CategoriaConversion(gPressureDesc,
				new Conversion[] { 
				new Conversion("atmospheres", "atm", 101325),
				new Conversion("bars", 100000),
				new Conversion("centimeters mercury", "cmHg", 1333.22),
				new Conversion("centimeters water", "cm water", 98.0665),
				new Conversion("feet of water", "ft water", 2989.06692),
				new Conversion("hectopascals", "hPa", 100),
				new Conversion("inches of water", "in water", 249.08891),
				new Conversion("inches of mercury", "inHg", 3386.388),
				new Conversion("kilogram-forces/sq.centimeter", "kgf/cm^2", 98066.5),
				new Conversion("kilogram-forces/sq.meter", "kgf/m^2", 9.80665),
				new Conversion("kilonewtons/sq.meter", "kN/m^2", 1000),
				new Conversion("kilonewtons/sq.millimeter", "kN/mm^2", 1000000000),
				new Conversion("kilopascals", "kPa", 1000),
				new Conversion("kips/sq.inch", "kips/in^2", 6894760),
				new Conversion("meganewtons/sq.meter", "MN/m^2", 1000000),
				new Conversion("meganewtons/sq.millimeter", "MN/mm^2", 1000000000000),
				new Conversion("meters of water", "m water", 9806.65),
				new Conversion("millibars", "mbar", 100),
				new Conversion("millimeters of mercury", "mmHg", 133.322),
				new Conversion("millimeters of water", "mm water", 9.80665),
				new Conversion("newtons/sq.centimeter", "N/cm^2", 10000),
				new Conversion("newtons/sq.meter", "N/m^2", 1),
				new Conversion("newtons/sq.millimeter", "N/mm^2", 1000000),
				new Conversion("pounds-force/sq.foot", "lbf/ft^2", 47.88),
				new Conversion("pounds-force/sq.inch", "psi", 6894.757),
				new Conversion("poundals/sq.foot", "pdl/ft^2", 1.44816),
				new Conversion("tons (UK)-force/sq.foot", "tonf/ft^2 (UK)", 107251),
				new Conversion("tons (UK)-force/sq.inch", "tonf/in^2 (UK)", 15444300),
				new Conversion("tons (US)-force/sq.foot", "tonf/fq^2 (US)", 95760),
				new Conversion("tons (US)-force/sq.inch", "tonf/in^2 (US)", 13789500),
				new Conversion("tonnes-force/sq.cm", "tonf/cm^2", 98066500),
				new Conversion("tonnes-force/sq.meter", "tonf/m^2", 9806.65),
				new Conversion("torr", "mmHg (0ºC)", 133.322),
				new Conversion("Pascal", "Pa",1)
				});
			#endregion

			#region catSpeed
			string gSpeedDesc = "Speed";
			// Base: meters per second; km/h is 1/3.6, about 0.2778.
			CategoriaConversion.catSpeed = new CategoriaConversion(gSpeedDesc,
				new Conversion[] { 
				new Conversion("centimeters/minute", "cm/min", 0.00016666666666666666),
				new Conversion("centimeters/second", "cm/s", 0.01),
				new Conversion("feet/hour", "ft/h", 0.00008466683600033866),
				new Conversion("feet/minute", "ft/min", 0.00508),
				new Conversion("feet/second", "ft/s", 0.3048),
				new Conversion("inches/minute", "in/min", 0.0004233341800016934),
				new Conversion("inches/second", "in/s", 0.0254),
				new Conversion("kilometers/hour", "km/h", 0.2777777777777778),
				new Conversion("kilometers/second", "km/s", 1000),
				new Conversion("knots", "knot", 0.5144444444444445),
				new Conversion("knots (UK)", "knot (UK)", 0.51477),
				new Conversion("Mach number (ISA/SL)", "Mach", 340.2933),
				new Conversion("meters/hour", "m/h", 0.0002777777777777778),
				new Conversion("meters/minute", "m/min", 0.016666666666666666),
				new Conversion("miles/hour", "mi/h", 0.44704),
				new Conversion("miles/minute", "mi/min", 26.8224),
				new Conversion("miles/second", "mi/s", 1609.344),
				new Conversion("speed of light", 299790000),
				new Conversion("yards/hour", "yd/h", 0.000254000508001016),
				new Conversion("yards/minute", "yd/min", 0.01524),
				new Conversion("yards/second", "yd/s", 0.9144),
				new Conversion("meters/second", "m/s",1)
				});
			#endregion

			#region catVolumne
			string gVolumneDesc = "Volume";
			// Base: liters rather than cubic meters, which have factor 1000.
			CategoriaConversion.catVolumne = new CategoriaConversion(gVolumneDesc,
				new Conversion[] { 
				new Conversion("barrels (oil)", "bbl", 158.987294928),
				new Conversion("bushels (UK)", "bsh (UK)", 36.36872),
				new Conversion("bushels (US)", "bsh (US)", 35.23907016688),
				new Conversion("centiliters", "cl", 0.01),
				new Conversion("cubic centimeters", "cm^3", 0.001),
				new Conversion("cubic decimeters", "dm^3", 1),
				new Conversion("cubic decameters", "Dm^3", 1000000),
				new Conversion("cubic feet", "ft^3", 28.316846592),
				new Conversion("cubic inches", "in^3", 0.016387064),
				new Conversion("cubic meters", "m^3", 1000),
				new Conversion("cubic millimeters", "mm^3", 0.000001),
				new Conversion("cubic yards", "yd^3", 764.554857984),
				new Conversion("cups", 0.2365882365),
				new Conversion("deciliters", "dl", 0.1),
				new Conversion("fluid ounces (UK)", 0.0284130625),
				new Conversion("fluid ounces (US)", 0.0295735295625),
				new Conversion("gallons (UK)", "gal (UK)", 4.54609),
				new Conversion("gallons, dry (US)", "gal dry (US)", 4.40488377086),
				new Conversion("gallons, liquid (US)", "gal liquid (US)", 3.785411784),
				new Conversion("liters (1901-1964)", "l (1901-1964)", 1.000028),
				new Conversion("milliliters", "ml", 0.001),
				new Conversion("pints (UK)", 0.56826125),
				new Conversion("pints, dry (US)", 0.5506104713575),
				new Conversion("pints, liquid (US)", 0.473176473),
				new Conversion("quarts (UK)", 1.1365225),
				new Conversion("quarts, dry (US)", 1.101220942715),
				new Conversion("quarts, liquid (US)", 0.946352946),
				new Conversion("table spoons", 0.01478676478125),
				new Conversion("tea spoons", 0.00492892159375),
				new Conversion("liters", "l",1)
				});
			#endregion
			
			//fin del constructor!
		}
		#endregion

	}
}
