/*
 * A grid cell with a string value, its row and column, a list of linked cells and a Visited flag.
 */
namespace KingdomOfAztec.Models
{
    public class Node
    {
        public string Value { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public List<Node> Neighbors { get; set; }
        public bool Visited { get; set; }

        public Node(string value, int row, int col)
        {
            Value = value;
            Row = row;
            Col = col;
            // Starts empty, so callers can add neighbours without a null check.
            Neighbors = new List<Node>();
            Visited = false;
        }

        public override string ToString()
        {
            return $"Value: {Value}, Row: {Row}, Col: {Col}";
        }
    }
}
