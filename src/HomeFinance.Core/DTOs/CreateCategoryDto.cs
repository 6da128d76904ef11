/*
 * Input for a new category: name, colour, type and optional description and icon, with no id or
 * active flag.
 */
using HomeFinance.Core.Models;

namespace HomeFinance.Core.DTOs;

public class CreateCategoryDto
{
    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string Color { get; set; } = string.Empty;

    public string? Icon { get; set; }

    public TransactionType Type { get; set; }
}
