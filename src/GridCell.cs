/*
 * Represents one cell of a team grid. It stores the cell's row and column, and it spawns a unit on
 * itself, stamping the unit's AIBehaviour with the cell's position, the supplied HP and type, and
 * a team chosen from the name of the parent transform.
 */
using UnityEngine;

#region Grid Cells
public class GridCell : MonoBehaviour
{
    #region Variables and Objects
    public CellProperties Cell_Grid; // references stats
    #endregion

    #region Temps
    AIBehaviour TempAI;
    #endregion

    #region Consolidated Code
    /// <summary>
    /// x is the row and y the column, as counted by MatrixGrid's grid generation.
    /// </summary>
    public void CacheMatrix(int x, int y)
    {
        Cell_Grid.RowIndex = x;
        Cell_Grid.ColumnIndex = y;
    }

    public void SpawnObject(int ID, GameObject Obj, Transform Parent, CellProperties ObjectProperties)
    {
        // SetParent below keeps the world position, so the unit stays on this cell and takes this
        // cell's rotation.
        var IntantiateObject = Instantiate(Obj, this.transform.position, Quaternion.identity);
        TempAI = IntantiateObject.GetComponent<AIBehaviour>();

        // Transform stuff
        IntantiateObject.transform.SetParent(Parent);
        IntantiateObject.transform.rotation = this.transform.rotation;

        // NPC data       
        TempAI.Row = Cell_Grid.RowIndex;
        TempAI.Column = Cell_Grid.ColumnIndex;
        TempAI.HP = ObjectProperties.HP;
        TempAI.CharType = ObjectProperties.Type;

        // Any other parent name leaves Team at its prefab value.
        if (Parent.name == "TeamA: Objects")
        {
            TempAI.Team = Teams.TEAM_A;
        }
        else if (Parent.name == "TeamB: Objects")
        {
            TempAI.Team = Teams.TEAM_B;
        }
    }
    #endregion
}
#endregion
