/*
 * One clickable slot of a placement grid that holds its row, its column and the placed unit's
 * data. A click either places the selected TempCharacter, after BattlePlacement's grid and coin
 * checks, or removes it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGridCell : MonoBehaviour
{
    public CellProperties Cell_Grid;
    public Image Icon;

    public Teams Team;
    public bool Occupied;

    private BattlePlacement BP;

    private void Start()
    {
        BP = FindObjectOfType<BattlePlacement>();
        Occupied = false;
    }

    /// <summary>
    /// BattlePlacement calls this right after Instantiate, before Start.
    /// </summary>
    public void CacheMatrix(int x, int y)
    {
        Cell_Grid.RowIndex = x;
        Cell_Grid.ColumnIndex = y;
    }

    public void ToggleGridCell()
    {
        // Nothing happens until a character is selected, and switching teams clears the selection.
        if (MetaData.Instance.TempCharacter.ObjPrefab != null)
        {
            if (Occupied == false)
            {
                if (BP.CheckGridValue() == true)
                {
                    // The price is stored before the coin check because the check reads it from
                    // the cell.
                    Cell_Grid.Price = MetaData.Instance.TempCharacter.Price;

                    if(BP.CheckCoinAmount(Cell_Grid.Price) == true)
                    {
                        Icon.sprite = MetaData.Instance.TempCharacter.Icon;
                        Icon.enabled = true;

                        Cell_Grid.ObjPrefab = MetaData.Instance.TempCharacter.ObjPrefab;
                        Cell_Grid.HP = MetaData.Instance.TempCharacter.HP;
                        Cell_Grid.Type = MetaData.Instance.TempCharacter.Type;
                        Cell_Grid.Icon = MetaData.Instance.TempCharacter.Icon;
                        Cell_Grid.RewardXP = MetaData.Instance.TempCharacter.RewardXP;

                        Team = BP.CurrentTeam;
                        Occupied = true;

                        BP.AddToTeam(Cell_Grid);
                    }
                    else
                    {
                        // Reset so an empty cell keeps no price for ClearCell to refund.
                        Cell_Grid.Price = 0;//Meta Data attribute for resetting prices when insufficent funds
                    }
                }
            }
            else if (Occupied == true && MetaData.Instance.TempCharacter.ObjPrefab == Cell_Grid.ObjPrefab)
            {
                // Removal needs the same character selected as the one placed, and any other
                // selection leaves the cell unchanged; RemoveFromTeam runs before the price is
                // zeroed because it refunds that price.
                BP.RemoveFromTeam(Cell_Grid);

                Icon.sprite = null;
                Icon.enabled = false;

                Cell_Grid.ObjPrefab = null;
                Cell_Grid.Icon = null;
                Cell_Grid.HP = 0;
                Cell_Grid.Price = 0;
                Cell_Grid.RewardXP = 0;

                Occupied = false;
            }
        }
    }

    /// <summary>
    /// Refunds the cell's price straight into TempCoins without refreshing the interface;
    /// BattlePlacement.ClearGrid does that after clearing all cells.
    /// </summary>
    public void ClearCell()
    {
        BP.TempCoins += Cell_Grid.Price;
        Icon.sprite = null;
        Icon.enabled = false;

        Cell_Grid.ObjPrefab = null;
        Cell_Grid.Icon = null;
        Cell_Grid.HP = 0;
        Cell_Grid.Price = 0;
        Cell_Grid.RewardXP = 0;
        Occupied = false;
    }
}
