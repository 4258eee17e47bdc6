/// <summary>
/// Holds match tuning values (round counts and time, tutorial bonuses, attack timing, movement
/// time, KO recovery) with defaults from field initializers. FromCSV can overwrite all of them
/// except the readonly ones from tabular text.
/// </summary>
public class Consts
{
	/// <summary>
	/// FromCSV cannot assign readonly fields, so these three keep their initializer values.
	/// </summary>
	readonly public int NUM_ROUNDS = 5;
	readonly public int NUM_ROUNDS_TO_WIN = 3;
	readonly public float KO_TIMEOUT = 10.0f;
	public int TUTORIAL_ATT_BONUS = 130;
	public int TUTORIAL_DEF_BONUS = 130;
	public int TUTORIAL_DEF_MALUS = 75;
	public int TUTORIAL_INI_ROLL_BONUS = 30;
	public int TUTORIAL_ATT_ROLL_BONUS = 20;
	public int TUTORIAL_DELTA_LVL_ATT = 2;
	public int TUTORIAL_DELTA_LVL_DEF = 2;
	public int TUTORIAL_MIN_HP = 10;
	public int MIN_DAMAGE = 1;
	public float ROUND_TIME = 60.0f;
	public float MIN_TIME_BETWEEN_ATTACK =  3.5f;
	public float MEAN_TIME_BETWEEN_ATTACK =  4.0f;
	public float MAX_TIME_BETWEEN_ATTACK =  6.0f;
	public float KO_MIN_RECOVERY = 3.5f;
	public float MIN_MOVE_TIME = 0.5f;
	public float MAX_MOVE_TIME = 1.0f;
	public float KOREC_K1 = 1.0f;
	public float KOREC_K2 = 5.0f;

	/// <summary>
	/// Reads by position: each field takes column 1 of the next row, so the rows in the data must
	/// be in the same order as the assignments below. Inserting, dropping or reordering a row
	/// shifts every later value into the wrong field.
	/// </summary>
	public void FromCSV(string data)
	{
		SimpleImporter loader = new SimpleImporter(data);
		
		loader.MoveNext(); loader.MoveNext(); // skip headers
		ROUND_TIME = loader.GetFloat(1);

		loader.MoveNext(); 
		TUTORIAL_ATT_BONUS = loader.GetInt(1, 0);
		loader.MoveNext();
		TUTORIAL_ATT_ROLL_BONUS = loader.GetInt(1, 0);
		loader.MoveNext();
		TUTORIAL_DEF_BONUS = loader.GetInt(1, 0);
		loader.MoveNext();
		TUTORIAL_DEF_MALUS = loader.GetInt(1, 0);
		loader.MoveNext();
		TUTORIAL_INI_ROLL_BONUS = loader.GetInt(1, 0);
		loader.MoveNext();
		TUTORIAL_DELTA_LVL_ATT = loader.GetInt(1, 0);
		loader.MoveNext();
		TUTORIAL_DELTA_LVL_DEF = loader.GetInt(1, 0);
		loader.MoveNext();
		TUTORIAL_MIN_HP = loader.GetInt(1, 0);
		
		loader.MoveNext();
		MIN_TIME_BETWEEN_ATTACK = loader.GetFloat(1);
		loader.MoveNext();
		MEAN_TIME_BETWEEN_ATTACK = loader.GetFloat(1);
		loader.MoveNext();
		MAX_TIME_BETWEEN_ATTACK = loader.GetFloat(1);
		loader.MoveNext();
		KO_MIN_RECOVERY = loader.GetFloat(1);
		loader.MoveNext();
		MIN_DAMAGE = loader.GetInt(1, 0);

		loader.MoveNext();
		MIN_MOVE_TIME = loader.GetFloat(1);
		loader.MoveNext();
		MAX_MOVE_TIME = loader.GetFloat(1);

		loader.MoveNext();
		KOREC_K1 = loader.GetFloat(1);
		loader.MoveNext();
		KOREC_K2 = loader.GetFloat(1);
	}
}
