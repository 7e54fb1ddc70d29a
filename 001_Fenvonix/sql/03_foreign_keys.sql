-- Lines below a slip line follow it: when a line is inserted between saved lines (TableBase.InsertMidRow
-- moves the later seq numbers down) or deleted, its part and set rows move or go with it.
ALTER TABLE sale_d_prod ADD CONSTRAINT fk_sale_d_prod__sale_d FOREIGN KEY (midx, seq) REFERENCES sale_d (midx, seq) ON UPDATE CASCADE ON DELETE CASCADE;
ALTER TABLE sale_d_set ADD CONSTRAINT fk_sale_d_set__sale_d FOREIGN KEY (midx, seq) REFERENCES sale_d (midx, seq) ON UPDATE CASCADE ON DELETE CASCADE;
ALTER TABLE buy_d_set ADD CONSTRAINT fk_buy_d_set__buy_d FOREIGN KEY (midx, seq) REFERENCES buy_d (midx, seq) ON UPDATE CASCADE ON DELETE CASCADE;
